namespace Prometheus.Binding.Core
{
    /// <summary>
    /// Методы обновления данных в источнике при каких либо событиях.
    /// </summary>
    public enum proBindingTriggerMode
    {
        ///<summary>
        ///по умолчанию, каждый раз, когда свойство Text изменено.
        ///</summary>
        Default,
        ///<summary>
        ///однократно, когда элемент управления теряет фокус ввода.
        ///</summary>
        OnKeyUpAndLostFocus,
        ///<summary>
        ///вызывается при изменении фокуса
        ///</summary>
        OnFocusChanged,
        ///<summary>
        ///вызывается при вызове функции обновления
        ///</summary>
        OnUpdateCall,
    }
}
