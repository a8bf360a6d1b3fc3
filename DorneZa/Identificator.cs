using System;
using Buses;

namespace DorneZa
{
    /// <summary>
    /// Opens the settings window that fits the type of the element and edits the element in it.
    /// </summary>
    internal abstract class Identificator<T> where T : ISettingable
    {
        protected abstract ISettingWindow<T> GetEditWindow(Type TypeOfElement);

        /// <summary>
        /// Returns the window's result: true only when the element was changed and confirmed.
        /// </summary>
        public bool EditElement(T element)
        {
            ISettingWindow<T> window = GetEditWindow(element.GetType());
            window.Edit(element);
            return window.Dialog();
        }
    }
}
