/*
 * Two-way binding that validates the value moving from a UI element into the data context and
 * shows the result on the element. ToData converts and writes the element value, raises
 * ToDataProcessed and updates group bindings, catching failures into LastError. ProcessErrors then
 * merges LastError, the context's IDataError check and ValidationRules into one first error: any
 * Error stops the search, otherwise a Warning is kept. SetFirstError publishes that error through
 * PropertyChanged and FirstErrorChanged and, when ShowError is on, draws it via a proErrorBorder
 * ancestor, IShowError or a static per-type action registry. Bind and Unbind register the binding
 * with the nearest proValidationForm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Prometheus.Binding.ReadOnly;
using Prometheus.Binding.Validation.Rules;
using Prometheus.TypeUtility;
using Prometheus.UIUtility;
using System.Windows.Markup;

namespace Prometheus.Binding.Validation
{
    [ContentProperty("ValidationRules")]
    public class proValidationBinding : proReadOnlyBinding, System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Brushes are shared by all instances; a border with no error gets the transparent
        /// default.
        /// </summary>
        private static readonly Brush ErrorBorderBrush;
        private static readonly Brush WarningBorderBrush;
        private static readonly Brush DefaultBorderBrush;

        static proValidationBinding()
        {
            ErrorBorderBrush = new SolidColorBrush(Colors.Red);
            // Opaque RGB 255,165,0, used for warnings.
            WarningBorderBrush = new SolidColorBrush(new Color() { A = 255, R = 255, G = 165, B = 0 });
            DefaultBorderBrush = new SolidColorBrush(Colors.Transparent);

            // Runs before any instance exists, so the UIElement fallback action is always
            // registered when ShowUIError first looks it up.
            RegisterShowErrorActions();

            // The tooltip template is loaded once from the assembly's XAML resource and used by
            // the registered UIElement action.
            var source = new ResourceDictionary { Source = new Uri("/Prometheus.Binding.WP7;component/ErrorToolTipTemplate.xaml", UriKind.Relative) };
            ValidationTooltipTemplate = (ControlTemplate)source["ValidationToolTipTemplate"];
        }

        #region CTORs

        public proValidationBinding()
            : this(string.Empty, string.Empty)
        {
        }

        public proValidationBinding(string elementPropertyPath)
            : this(elementPropertyPath, string.Empty)
        {
        }

        public proValidationBinding(string elementPropertyPath, string dataContextPropertyPath)
            : base(elementPropertyPath, dataContextPropertyPath)
        {
            ValidationRules = new List<IValidationRule>(2);

            // By default a validation exception from conversion or the setter becomes LastError,
            // other setter exceptions are rethrown (except FormatException), and IDataError checks
            // run.
            NotifyOnSetterValidationException = true;
            NotifyOnSetterException = false;
            NotifyOnIDataErrorException = true;

            ShowError = true;
        }

        #endregion

        #region Properties



        /// <summary>
        /// When false, a proValidationException during ToData is rethrown instead of stored.
        /// </summary>
        public bool NotifyOnSetterValidationException { get; set; }

        /// <summary>
        /// When true, any non-validation exception becomes an error carrying its message,
        /// preferring the inner exception's message.
        /// </summary>
        public bool NotifyOnSetterException { get; set; }

        public bool NotifyOnIDataErrorException { get; set; }

        /// <summary>
        /// When false, the error is cleared while the element or any visual ancestor is collapsed.
        /// </summary>
        public bool NotifyWhenInvisible { get; set; }

        public bool ShowError { get; set; }

        /// <summary>
        /// When true, every binding in the group, this one included, refreshes its target on each
        /// ToData.
        /// </summary>
        public bool UpdateGroupOnToData { get; set; }

        public List<IValidationRule> ValidationRules { get; set; }

        #endregion Properties

        #region Validate

        #region Value updaters

        /// <summary>
        /// The event is raised before the group update, so handlers see the new value before
        /// sibling bindings refresh.
        /// </summary>
        protected void SetSourceValueUpdate(object val)
        {
            InvokeTargetValueChanged(val);
            ProcessGroupUpdate();
        }

        protected void ProcessGroupUpdate()
        {
            // Validate all controls with specified binding group
            if (ProFormBase != null)
            {
                // The snapshot into an array keeps the group list fixed while bindings update
                // their targets.
                var allInGroup = ProFormBase.GetBindingsByParentIsThisAndBindingGroup(BindingGroup).ToArray();

                if (UpdateGroupOnToData)
                {
                    foreach (var binding in allInGroup)
                    {
                        binding.UpdateTarget();
                    }
                }

                // Bindings whose UpdateGroupMode asks for it are refreshed, skipping this one.
                // With UpdateGroupOnToData on, such a binding updates twice.
                foreach (var binding in allInGroup.Where(b =>
                                                         b is proReadOnlyBinding &&
                                                         (((proReadOnlyBinding)b).UpdateGroupMode == GroupUpdateMode.UpdateTargetWhenGroupToData ||
                                                          ((proReadOnlyBinding)b).UpdateGroupMode == GroupUpdateMode.Both)).ToArray())
                {
                    if (binding != this)
                    {
                        binding.UpdateTarget();
                    }
                }
            }
        }

        public event EventHandler<GenericEventArgs<object>> ToDataProcessed;

        protected void InvokeTargetValueChanged(object val)
        {
            var handler = ToDataProcessed;
            if (handler != null)
            {
                handler(this, new GenericEventArgs<object>(val));
            }
        }

        #endregion

        /// <summary>
        /// Without a data context nothing is written and errors are not recomputed.
        /// </summary>
        protected override void ToData()
        {
            if (CurrentDataContext == null)
            {
                return;
            }


            try
            {
                object convertedValueForSource;
                try
                {
                    convertedValueForSource = GetConvertedValueForSource();
                }
                catch (SomethingInvalidException ex)
                {
                    // Code 231 marks a failed cast to SourceType and becomes an Error ("invalid
                    // value"). Any other SomethingInvalidException means the element or its
                    // property is missing: LastError is cleared and ToData ends without
                    // ProcessErrors.
                    if (ex.CustomData == 231)
                    {
                        throw new proValidationException(proValidationResultType.Error, "Неверное значение");
                    }
                    LastError = null;
                    return;
                }

                SetValueToData(convertedValueForSource);


                // The error is cleared only after the setter succeeds; a throwing setter goes to
                // the outer catch instead.
                LastError = null;

                try
                {
                    SetSourceValueUpdate(convertedValueForSource);
                }
                catch (Exception ex3)
                {
                    // Handler failures are wrapped twice so the outer catch can tell them apart
                    // and rethrow the handler's own exception.
                    throw new Exception("Exception occured during ToDataProcessed event. See inner exception", new SomethingInvalidException(ex3));
                }
            }
            catch (Exception ex)
            {
                // When an inner exception exists, only it is checked for being a validation
                // exception. For example, a proValidationException wrapping some other exception
                // yields null here.
                var exc = ex.InnerException != null ? ex.InnerException as proValidationException : ex as proValidationException;

                if (exc != null)
                {
                    if (NotifyOnSetterValidationException)
                    {
                        LastError = exc;
                    }
                    else
                    {
                        // Rethrowing leaves ToData before ProcessErrors.
                        throw;
                    }
                }
                else if (ex.InnerException is SomethingInvalidException)
                {
                    throw ex.InnerException.InnerException;
                }
                else
                {
                    if (NotifyOnSetterException)
                    {
                        // The inner exception's message is used when present, e.g. for exceptions
                        // raised through reflection on the setter.
                        LastError = new proValidationException(ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                    }
                    else if (ex is FormatException)
                    {
                        // A FormatException becomes an Error ("input string had an invalid
                        // format") even when NotifyOnSetterException is off.
                        LastError = new proValidationException(proValidationResultType.Error, "Входная строка имела неверный формат");
                    }
                    else
                    {
                        throw;
                    }
                }
            }


            // Reached after a successful write or once a failure has been stored in LastError.
            ProcessErrors();
        }

        /// <summary>
        /// Writes the converted value to the property at Path; subclasses may override it to skip
        /// the write.
        /// </summary>
        protected virtual void SetValueToData(object convertedValue)
        {
            CurrentDataContext.SetProperty(Path, convertedValue);
        }

        /// <summary>
        /// A pending JustChangedValue (anything other than the EventArgs.Empty sentinel) replaces
        /// the element's value once and is reset. The value is then passed through ConvertBack and
        /// cast to SourceType. ProcessValidationRules calls this too, so that call also consumes
        /// the pending value.
        /// </summary>
        private object GetConvertedValueForSource()
        {
            var validateValue = GetElementProperty();
            if (JustChangedValue != EventArgs.Empty)
            {
                validateValue = JustChangedValue;
                JustChangedValue = EventArgs.Empty;
            }

            var convertedValueForSource = ConvertBack(validateValue);


            try
            {
                convertedValueForSource = convertedValueForSource.CastOrConvert(SourceType);
            }
            catch (Exception)
            {
                // Code 231 lets ToData tell a conversion failure apart from a missing element or
                // property.
                throw new SomethingInvalidException(231);
            }

            return convertedValueForSource;
        }
        #endregion Validate
        #region LastError

        /// <summary>
        /// Only LastError is cleared; the published first error stays until ProcessErrors runs.
        /// </summary>
        public override void Kill()
        {
            base.Kill();
            SetLastErrorNull();
        }

        private void SetLastErrorNull()
        {
            LastError = null;
        }

        /// <summary>
        /// The setter does not assign _firstError directly. It stores the value as LastError and
        /// recomputes, so an Error still wins, but an IDataError warning replaces a warning set
        /// here.
        /// </summary>
        public proValidationException FirstError
        {
            get { return _firstError; }
            set
            {
                LastError = value;
                ProcessErrors();
            }
        }

        /// <summary>
        /// LastError holds the failure from the last ToData, FromData or FirstError set;
        /// _firstError holds what is currently published.
        /// </summary>
        protected proValidationException LastError;
        protected proValidationException _firstError;

        #endregion LastError

        #region ProcessDataContext

        protected override void CurrentDataContextChanged(object oldDataContext)
        {
            ProcessErrors();
        }

        /// <summary>
        /// Errors are recomputed on every property change of the context, whatever the property
        /// name.
        /// </summary>
        protected override void dataContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.dataContext_PropertyChanged(sender, e);
            ProcessErrors();
        }

        #endregion
        #region Process errors
        protected bool IsAnyInTreeCollapsed()
        {
            return IsCollapsed(UIElement);
        }

        /// <summary>
        /// Checks the element itself and every visual ancestor; one collapsed element is enough.
        /// </summary>
        protected bool IsCollapsed(FrameworkElement el)
        {
            var visAnc = el.GetVisualAncestorsAndSelf();
            return visAnc.OfType<UIElement>().Any(element => element.Visibility == Visibility.Collapsed);
        }

        /// <summary>
        /// Priority: an Error in LastError, then an IDataError Error, then a rule Error. Among
        /// warnings, an IDataError warning replaces LastError's, and a rule warning counts only if
        /// none was found. For example, LastError Warning A plus rule Warning B publishes A. With
        /// no UIElement, or a hidden element and NotifyWhenInvisible off, the first error becomes
        /// null.
        /// </summary>
        protected void ProcessErrors()
        {
            if (UIElement != null)
            {
                if ((!IsAnyInTreeCollapsed()) || NotifyWhenInvisible)
                {
                    proValidationException firstFoundWarning = null;
                    try
                    {
                        if (LastError != null)
                        {
                            if (LastError.Type == proValidationResultType.Warning) firstFoundWarning = LastError;
                            else
                            {
                                throw LastError;
                            }
                        }

                        if (NotifyOnIDataErrorException)
                        {
                            var dataErrorInfo = CurrentDataContext as IDataError;
                            if (dataErrorInfo != null)
                            {
                                try
                                {
                                    dataErrorInfo.CheckError(Path);
                                }
                                catch (proValidationException ex2)
                                {
                                    if (ex2.Type == proValidationResultType.Error)
                                        throw;
                                    firstFoundWarning = ex2;
                                }
                            }
                        }


                        try
                        {
                            ProcessValidationRules();
                        }
                        catch (proValidationException v)
                        {
                            if (v.Type == proValidationResultType.Error)
                                throw;
                            if (firstFoundWarning == null) firstFoundWarning = v;
                        }

                        if (firstFoundWarning != null)
                            throw firstFoundWarning;
                    }
                    catch (proValidationException ex)
                    {
                        // The found error is published and the trailing null assignment is
                        // skipped.
                        SetFirstError(ex);
                        return;
                    }
                }
            }
            SetFirstError(null);
        }

        /// <summary>
        /// Rules run in two phases: ValueFromTarget rules check the raw element value (skipped when
        /// the element lacks the property), then AfterConvert rules check the converted value. An
        /// Error throws at once, and the first Warning is thrown only after both phases.
        /// </summary>
        protected void ProcessValidationRules()
        {

            proValidationException exceptionFound = null;

            object validateValue = null;
            bool hasTargetValue = true;
            try
            {
                validateValue = GetElementProperty();
            }
            catch (SomethingInvalidException)
            {
                hasTargetValue = false;
            }

            if (hasTargetValue)
                foreach (var rule in ValidationRules.Where(r => r.ValidationOrder == ValidationRuleOrder.ValueFromTarget).ToArray())
                    try
                    {
                        rule.Validate(validateValue, CurrentDataContext);
                    }
                    catch (proValidationException ex)
                    {
                        if (ex.Type == proValidationResultType.Error)
                            throw;
                        if (exceptionFound == null) exceptionFound = ex;
                    }

            object convertedValue;
            try
            {
                convertedValue = GetConvertedValueForSource();
            }
            catch (SomethingInvalidException)
            {
                // When conversion fails this way, the AfterConvert phase is skipped and the method
                // returns without throwing.
                return;
            }

            foreach (var rule in ValidationRules.Where(r => r.ValidationOrder == ValidationRuleOrder.AfterConvert).ToArray())
                try
                {
                    rule.Validate(convertedValue, CurrentDataContext);
                }
                catch (proValidationException ex)
                {
                    if (ex.Type == proValidationResultType.Error)
                        throw;
                    if (exceptionFound == null) exceptionFound = ex;
                }

            if (exceptionFound != null)
                throw exceptionFound;
        }

        protected override void FromData()
        {
            base.FromData();
            // After the data side refreshes the element, a stored error turns into a warning
            // ("Attention! The value was updated").
            if (LastError != null)
                LastError = new proValidationException(proValidationResultType.Warning, "Внимание! Значение было обновлено");
            ProcessErrors();
        }

        public void SetFirstError(proValidationException exception)
        {
            // The comparison is by reference: the same instance does nothing, while a new instance
            // with the same message still raises events and redraws.
            if (exception != _firstError)
            {
                _firstError = exception;
                InvokeFirstErrorChanged();

                if (ShowError)
                {
                    ShowUIError();
                }
            }
        }

        /// <summary>
        /// With reRegisterIfExist true an existing action for the type is replaced; with false a
        /// second registration throws.
        /// </summary>
        public static void RegisterControlToShowError<TElType>(Action<UIElement, proValidationException> showErrorAction, bool reRegisterIfExist = true)
        {
            var type = typeof(TElType);
            if (RegisteredControlsToShowError.ContainsKey(type))
            {
                if (!reRegisterIfExist)
                    throw new InvalidOperationException("Control is already registered for show error action");
                RegisteredControlsToShowError.Remove(type);
            }
            RegisteredControlsToShowError.Add(type, showErrorAction);
        }

        /// <summary>
        /// Walks up the base-type chain, so a type without its own entry uses its nearest
        /// registered ancestor; e.g. a TextBox uses the UIElement action unless TextBox or Control
        /// is registered.
        /// </summary>
        private static Action<UIElement, proValidationException> GetActionForControlTypeOrBaseType(Type controlType)
        {
            do
            {
                if (RegisteredControlsToShowError.ContainsKey(controlType))
                    return RegisteredControlsToShowError[controlType];
                controlType = controlType.BaseType;
            }
            while (controlType != null);
            throw new InvalidOperationException("Requested control is not UIElement");
        }

        private static readonly ControlTemplate ValidationTooltipTemplate;
        /// <summary>
        /// Keeps an element's original border brush while an error is shown, so it can be restored
        /// and removed when the error clears.
        /// </summary>
        internal static Dictionary<UIElement, Brush> BorderBrushCache = new Dictionary<UIElement, Brush>();
        private static readonly Dictionary<Type, Action<UIElement, proValidationException>> RegisteredControlsToShowError = new Dictionary<Type, Action<UIElement, proValidationException>>(10);
        private static void RegisterShowErrorActions()
        {
            RegisterControlToShowError<UIElement>((element, exception) =>
            {

                // When element.ShowUIError returns true (it is passed the message only for an
                // Error, otherwise null), nothing else is drawn; at that point a Warning throws.
                if (element is FrameworkElement && element.ShowUIError(exception != null && exception.Type == proValidationResultType.Error ? exception.Message : null))
                {
                    if (exception != null && exception.Type == proValidationResultType.Warning)
                        throw new InvalidOperationException("You tried to show warning, but it cannot be shown. Please use proErrorBorder control under this control");
                    return;
                }

                var control = element as Control;
                if (control != null)
                {
                    if (exception == null)
                    {
                        // Clearing Validation.Errors may throw for some elements; such exceptions
                        // are ignored.
                        VisualStateManager.GoToState(control, "Valid", true);

                        try
                        {
                            element.SetValue(System.Windows.Controls.Validation.ErrorsProperty, null);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        VisualStateManager.GoToState(control, "InvalidUnfocused", true);
                    }
                }

                Border border = null;
                try
                {
                    // The border is looked up in three tries: the fourth child of the first visual
                    // child, then the first child itself, then a child of the first child named
                    // "ValidationErrorElement".
                    border = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(element, 0), 3) as Border;
                }
                catch (ArgumentOutOfRangeException)
                {
                    try
                    {
                        border = VisualTreeHelper.GetChild(element, 0) as Border;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        ;
                    }
                }

                if (border == null)
                    try
                    {
                        var tempEl = VisualTreeHelper.GetChild(element, 0);
                        int childCount = VisualTreeHelper.GetChildrenCount(tempEl);
                        for (int i = 0; i < childCount; i++)
                        {
                            var child = VisualTreeHelper.GetChild(tempEl, i) as FrameworkElement;
                            if (child != null && child.Name == "ValidationErrorElement")
                            {
                                border = (Border)child;
                                break;
                            }
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        ;
                    }
                else
                    lock (element)
                    {
                        if (exception == null)
                        {
                            Brush b;
                            if (BorderBrushCache.TryGetValue(element, out b))
                            {
                                border.BorderBrush = b;
                                BorderBrushCache.Remove(element);
                            }
                        }
                        else
                        {
                            // The original brush is stored only once, so a warning following an
                            // error still restores the pre-error brush.
                            if (!BorderBrushCache.ContainsKey(element))
                                BorderBrushCache.Add(element, border.BorderBrush);
                            border.BorderBrush = (exception.Type == proValidationResultType.Error) ? ErrorBorderBrush : WarningBorderBrush;
                        }
                    }
                DependencyObject containsElement = border;
                if (border == null)
                {
                    containsElement = element;
                }
                // The tooltip on the border, or on the element when no border was found, shows the
                // exception through the template; a null exception clears its data.
                var toolTip = containsElement.GetValue(ToolTipService.ToolTipProperty) as ToolTip;
                if (toolTip != null)
                {
                    toolTip.Template = ValidationTooltipTemplate;
                    toolTip.DataContext = exception;
                }
            }, false);
        }

        /// <summary>
        /// Only Control elements are drawn. The order is: a proErrorBorder ancestor, then
        /// IShowError on the control, then the registered action for its type.
        /// </summary>
        protected void ShowUIError()
        {
            var control = uiElement as Control;
            if (control == null)
                return;
            var errorBorder = UIHelper.FindAncestor<proErrorBorder>(uiElement, false);
            if (errorBorder != null)
            {
                errorBorder.ToolTip.DataContext = _firstError;
                if (_firstError == null)
                    errorBorder.BorderBrush = DefaultBorderBrush;
                else
                    errorBorder.BorderBrush = (_firstError.Type == proValidationResultType.Error) ? ErrorBorderBrush : WarningBorderBrush;
                return;
            }

            var showError = control as IShowError;
            if (showError != null)
            {
                showError.ShowError(_firstError);
            }
            else
            {
                var action = GetActionForControlTypeOrBaseType(control.GetType());
                action(control, _firstError);
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// SomethingInvalidException without a code means the element or its property is
        /// unavailable; callers treat that as having no value.
        /// </summary>
        protected object GetElementProperty()
        {
            if (uiElement == null)
                throw new SomethingInvalidException();
            if (!uiElement.HasProperty(ElementPropertyPath))
                throw new SomethingInvalidException();
            return uiElement.GetProperty(ElementPropertyPath);
        }
        public event EventHandler FirstErrorChanged;

        /// <summary>
        /// FirstErrorChanged handlers run twice here: once with e, then again with EventArgs.Empty,
        /// along with PropertyChanged.
        /// </summary>
        protected void InvokeFirstErrorChanged(EventArgs e)
        {
            var handler = FirstErrorChanged;
            if (handler != null)
                handler(this, e);
            InvokeFirstErrorChanged();
        }

        protected void InvokeFirstErrorChanged()
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs("FirstError"));
            }
            var handler2 = FirstErrorChanged;
            if (handler2 != null)
            {
                handler2(this, EventArgs.Empty);
            }
        }

        public override void Bind()
        {
            // The binding registers with the enclosing form before the base binds, and
            // ProcessErrors then publishes the initial error.
            var elErrorController = UIHelper.FindAncestor<proValidationForm>(uiElement);
            if (elErrorController != null)
            {
                elErrorController.BindToElementError(this);
            }
            base.Bind();

            ProcessErrors();
        }

        internal override void Unbind()
        {
            base.Unbind();

            var elErrorController = UIHelper.FindAncestor<proValidationForm>(uiElement);
            if (elErrorController != null)
            {
                elErrorController.UnBindToElementError(this);
            }

            // After unregistering, the stored error is dropped and errors are recomputed.
            SetLastErrorNull();
            ProcessErrors();
            if (ProFormBase != null && elErrorController != null)
            {

                // The form's FirstErrorChanged is raised so listeners such as error blocks re-read
                // its first error without this binding.
                elErrorController.InvokeFirstErrorChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Обновить источник привязки.
        /// </summary>
        public void Validate()
        {
            UpdateSource();
        }
    }
}
