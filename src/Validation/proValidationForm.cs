/*
 * Form layer that folds the validation state of its bindings into one form-level error.
 * GetFirstError returns a non-empty CustomError first. Otherwise it returns the message of the
 * first proValidationBinding in scope whose first error has type Error; the scope is either the
 * whole form or one binding group. IsValid and HasErrors are derived from that result. Bind and
 * Validate walk the same binding lists to rebind or revalidate. BindToElementError subscribes to
 * each binding's FirstErrorChanged, so a binding change, like a CustomError change, raises the
 * form's FirstErrorChanged event.
 */
using Prometheus.Binding.Core;
using Prometheus.Binding.ReadOnly;
using Prometheus.Binding.Validation.Rules;
using Prometheus.UIUtility;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
namespace Prometheus.Binding.Validation
{
	///<summary>
	/// Форма, имеющая коллекцию привязанных к её полям проверок.
	///</summary>
	/// <example>Для балидации формы необходимо проставить у всех необходимых полей атрибут proValidationBinding.
	///<code lang="XML" escaped="true">
	///<![CDATA[
	///<UserControl
	///    x:Class="SilverlightTest.MainPage"
	///    xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation"
	///    xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml"
	///	   xmlns:prometheus="clr-namespace:Prometheus.Binding;assembly=Prometheus.Binding.Silverlight"
	///	   xmlns:rules="clr-namespace:Prometheus.Binding.Validation.Rules;assembly=Prometheus.Binding.Silverlight"
	///	   xmlns:rulesSimple="clr-namespace:Prometheus.Binding.Validation.Rules.Simple;assembly=Prometheus.Binding.Silverlight"
	///	   DataContext="{Binding RelativeSource={RelativeSource Self}}"
	///    >
	///	<prometheus:proForm>
	///		<TextBlock Text="{Binding FirstError,Mode=TwoWay,prometheus:proForm.Bind=OneWayToSource,prometheus:proForm.BindingMode=OnUpdateCall}"/>
	///		<StackPanel >
	///			<TextBox Text="{Binding Login,Mode=TwoWay}"
	///					 prometheus:proForm.proBinding="{prometheus:proValidationBinding Validate=OnFocusChanged,BindingMode=OnUpdateCall,Rules={
	///						<rulesSimple:proNotEmptyStringRule/>,ErrorText="Введите значение" }}"/>
	///					 <TextBox Text="{Binding Password,Mode=TwoWay}" prometheus:proForm.proBinding="{prometheus:proValidationBinding Validate=OnFocusChanged,BindingMode=OnUpdateCall}">
	///						<prometheus:proValidationBinding.Rules>
	///							 <rulesSimple:proNotEmptyStringRule ErrorText="rule1"/>
	///							 <rulesSimple:proPasswordRule ErrorText="Некорректоный пароль"/>
	///						</prometheus:proValidationBinding.Rules>
	///					 </TextBox>
	///			<prometheus:proForm.BindingGroups>
	///                <rules:proBindingGroup Name="Group1" Converter="{prometheus:proEqualsConverter EqualsTo='group1'}"/>
	///				<rules:proBindingGroup Name="Group2" Converter="{prometheus:proEqualsConverter EqualsTo='group2'}"/>
	///			</prometheus:proForm.BindingGroups>
	///				 <Button Content="Click" prometheus:proForm.proBinding="{prometheus:proBindingExpression Trigger=LostFocus,BindingGroup=Group1,Call=Validate}"/>
	///				 <Button Content="Click" prometheus:proForm.proBinding="{prometheus:proBindingExpression Trigger=LostFocus,BindingGroup=Group2,Call=Validate}"/>
	///				</StackPanel>
	///			</prometheus:proForm>
	///</UserControl>
	///]]>
	///</code>
	/// </example>
    public class proValidationForm : proReadOnlyForm
    {
        #region CustomError

        /// <summary>
        /// Changing CustomError raises FirstErrorChanged through InvokeErrorsChanged, because a
        /// non-empty CustomError overrides every binding error.
        /// </summary>
        public static readonly DependencyProperty CustomErrorProperty =
            DependencyProperty.Register("CustomError", typeof(string), typeof(proValidationForm), new PropertyMetadata(CustomError_Changed));

        public string CustomError
        {
            get { return (string)GetValue(CustomErrorProperty); }
            set { SetValue(CustomErrorProperty, value); }
        }
        private static void CustomError_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared, so it gets the instance from d; for any other
            // type nothing happens.
            var proValidationForm = d as proValidationForm;
            if (proValidationForm != null)
            {
                proValidationForm.InvokeErrorsChanged(proValidationForm, EventArgs.Empty);
            }
        }
        #endregion

        #region  HasError
        public bool IsValid
        {
            // Recomputed on every read by scanning the bindings. Warnings do not count, so a form
            // with only Warning results is valid.
            get { return string.IsNullOrEmpty(GetFirstError()); }
        }

        public bool HasErrors
        {
            get { return !IsValid; }
        }
        #endregion

        #region FirstError

        ///<summary>
        ///Получение сообщения об первой ошибке
        ///</summary>
        public string GetFirstError()
        {
            // Null selects the whole form rather than one binding group.
            return GetFirstError(null);
        }
        public string GetFirstError(string bindingGroupName)
        {
            // A non-empty CustomError takes precedence over any binding error, whatever group is
            // asked for.
            if (!string.IsNullOrEmpty(CustomError))
                return CustomError;
            // Only null selects GetBindingsByParentIsThis; any other name, including an empty
            // string, goes through the group filter.
            var bindingsList = bindingGroupName == null ?
                GetBindingsByParentIsThis()
                :
                GetBindingsByParentIsThisAndBindingGroup(bindingGroupName);
            // The match follows the order of the bindings list, so which message counts as first
            // depends on that order. Bindings whose first error is only a Warning are skipped.
            var validationExpression = bindingsList.Where(b => b is proValidationBinding)
                .FirstOrDefault(b => ((proValidationBinding)b).FirstError != null
                && ((proValidationBinding)b).FirstError.Type == proValidationResultType.Error);
            // Null here means no binding has an Error, which IsValid treats as valid.
            if (validationExpression == null)
                return null;
            return ((proValidationBinding)validationExpression).FirstError.Message;
        }

        #endregion

        #region OnFirstErrorChanged

        public event EventHandler FirstErrorChanged;
        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        public void InvokeFirstErrorChanged(EventArgs e)
        {
            var errorHandler = this.FirstErrorChanged;
            if (errorHandler != null)
                errorHandler(this, e);
        }

        #endregion

        /// <summary>
        /// Virtual hook with the EventHandler signature, so it can be attached to each binding's
        /// FirstErrorChanged. The sender and arguments are dropped.
        /// </summary>
        protected virtual void InvokeErrorsChanged(object sender, EventArgs eventArgs)
        {
            InvokeFirstErrorChanged(EventArgs.Empty);
        }

        #region Binding

        /// <summary>
        /// Вычислить привязку
        /// </summary>
        public void Bind()
        {
            //Все привязки, которые не используются в данный момент, удаляются
            foreach (var binding in GetBindingsByParentIsThis().ToArray())
                if (!UIHelper.IsImplicitParent(binding.UIElement, this, true))
                    proBindingBase.BoundControls.Remove(binding);
            //Перебиндим все элементы
            foreach (var binding in GetBindingsByParentIsThis())
                binding.Bind();
            //сообщаем об изменении первой ошибки
            InvokeFirstErrorChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Вычислить привязку к указанной группе
        /// </summary>
        public void Bind(string bindingGroupName)
        {
            //Все привязки, которые не используются в данный момент, удаляются
            foreach (var binding in GetBindingsByParentIsThisAndBindingGroup(bindingGroupName).ToArray())
                if (!UIHelper.IsImplicitParent(binding.UIElement, this, true))
                    proBindingBase.BoundControls.Remove(binding);
            //Перебиндим все связанные с этой целью данные
            foreach (var binding in GetBindingsByParentIsThisAndBindingGroup(bindingGroupName))
                binding.Bind();
            //сообщаем об изменении первой ошибки
            InvokeFirstErrorChanged(EventArgs.Empty);
        }
        #endregion

        #region BindError

        /// <summary>
        /// Tracks which bindings have this form's handler attached, so each binding is subscribed
        /// at most once and unsubscribed only if it was added.
        /// </summary>
        private readonly List<proValidationBinding> _boundElements = new List<proValidationBinding>(10);
        internal void BindToElementError(proValidationBinding binding)
        {
            // Null and already-tracked bindings are ignored, which stops the handler from being
            // attached twice and firing twice per change.
            if (binding == null || _boundElements.Contains(binding)) return;
            _boundElements.Add(binding);
            binding.FirstErrorChanged += InvokeErrorsChanged;
        }

        internal void UnBindToElementError(proValidationBinding binding)
        {
            // Untracked or null bindings are ignored, so this call has no effect for a binding
            // never passed to BindToElementError.
            if (binding == null || !_boundElements.Contains(binding)) return;
            _boundElements.Remove(binding);
            binding.FirstErrorChanged -= InvokeErrorsChanged;
        }
        #endregion

        #region Validation
        /// <summary>
        /// Проверка всех элементов формы
        /// </summary>
        public void Validate()
        {
            // Only proValidationBinding entries are validated; other bindings in the list are
            // passed over by ValidateElement.
            foreach (var binding in GetBindingsByParentIsThis())
                ValidateElement(binding);
        }
        /// <summary>
        /// Проверка элементов указанной группы
        /// </summary>
        public void Validate(string bindingGroupName)
        {
            // Same walk as Validate(), limited to the named group's bindings.
            foreach (var binding in GetBindingsByParentIsThisAndBindingGroup(bindingGroupName))
                ValidateElement(binding);
        }
        private void ValidateElement(proBindingBase binding)
        {
            // Non-validation bindings give null from the as-cast and are skipped.
            var validationExpression = binding as proValidationBinding;
            if (validationExpression != null)
                validationExpression.Validate();
        }
        #endregion

    }
}
