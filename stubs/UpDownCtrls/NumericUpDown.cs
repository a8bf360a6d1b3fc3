// Stand-in for the third-party UpDownCtrls.NumericUpDown control, which is not part of this project:
// an empty WPF control. Only its constructor is called (iDigital.Button_Click).
using System.Windows.Controls;

namespace UpDownCtrls
{
    public class NumericUpDown : Control
    {
    }
}
