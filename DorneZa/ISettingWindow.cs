/*
 * Generic dialog contract for editing an existing ISettingable value or creating one.
 */
using Buses;

namespace DorneZa {
    interface ISettingWindow<T> where T : ISettingable {



        void Edit(T element);

        void New();

        T Value {
            get;
        }

        bool Result {
            get;
        }

        bool Dialog();
    }
}
