namespace Prometheus.Binding.Validation.Rules
{
	///<summary>
	///Тип сообщения в зависимости от результата валидации
	///</summary>
    public enum proValidationResultType
    {
		///<summary>
		///Сообщение является ошибочным
		///</summary>
        Error,
		///<summary>
		///Сообщение является предупредительным
		///</summary>
        Warning,
    }
}
