namespace Prometheus.Binding.ReadOnly
{
    ///<summary>
    ///Тип операции 
    ///</summary>
    public enum proBooleanOperatorType
    {
		///<summary>
		///Операция И 
		///</summary>
        And,
		///<summary>
		///Операция ИЛИ
		///</summary>
        Or,
    }
}
