/*
 * Callback signature receiving two Version values named current and internet.
 */
using System;

namespace DorneZa {
    delegate void NewVersionFoundDelegate(Version current, Version internet);
}
