/*
 * Connects one WPF element property to a property path on that element's data context, and keeps
 * the two in step through events. Follow hooks the element's Loaded and Unloaded events. Loaded
 * records the binding in BoundControls, stores the element as UIElement and calls Bind; Unloaded
 * calls Kill to tear it all down. Storing the element attaches change handlers chosen by Mode and
 * by a per-type registry, and those handlers push UI values out through ToData. Setting
 * CurrentDataContext subscribes PropertyChanged on each object along Path, so data changes come
 * back through FromData. Two static type registries supply handler setup and default target
 * property names.
 */
namespace Prometheus.Binding.Core
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Markup;

    using Prometheus.TypeUtility;
    using Prometheus.UIUtility;

    /// <summary>
    /// Base class for all type of ProBindings
    /// </summary>
    public abstract class proBindingBase
    {
        /// <summary>
        /// </summary>
        internal static readonly Dictionary<proBindingBase, FrameworkElement> BoundControls =
            new Dictionary<proBindingBase, FrameworkElement>();

        /// <summary>
        /// </summary>
        private static readonly Dictionary<Type, Action<UIElement, bool, proBindingBase>>
            RegisteredControlsForBindingInitialization = new Dictionary<Type, Action<UIElement, bool, proBindingBase>>(10);

        /// <summary>
        /// </summary>
        private static readonly Dictionary<Type, string> RegisteredDefaultPropertyPathes = new Dictionary<Type, string>(10);

        #region field
        /// <summary>
        /// </summary>
        private object _currentDataContext;

        /// <summary>
        /// </summary>
        private proBindingTriggerMode _mode;

        /// <summary>
        /// </summary>
        private proFormBase _proFormBase;

        /// <summary>
        /// </summary>
        private bool _isFormSearched;

        /// <summary>
        /// Control that is binded to 
        /// </summary>
        protected FrameworkElement uiElement;
        #endregion

        #region .ctor
        /// <summary>
        /// Fills both type registries before any instance exists. Each registry is keyed by exact
        /// type, and lookups walk up the base-type chain, so the nearest registered ancestor wins.
        /// </summary>
        static proBindingBase()
        {
            RegisterDefaultPropertyPathesForBuiltInElements();

            RegisterControlInitializing();
        }

        /// <summary>
        /// </summary>
        /// <param name="elementPropertyPath">Uses as target</param>
        /// <param name="dataContextPropertyPath">Uses as source</param>
        protected proBindingBase(string elementPropertyPath, string dataContextPropertyPath)
        {
            this.ElementPropertyPath = elementPropertyPath;
            this.Path = dataContextPropertyPath;
        }
        #endregion

        #region public field
        /// <summary>
        /// Bindings on the same form that share this name form a group; proReadOnlyBinding uses it
        /// to refresh its siblings after it updates its own target.
        /// </summary>
        public string BindingGroup { get; set; }
        #endregion

        #region protec field
        /// <summary>
        /// Holds EventArgs.Empty until ProcessValueToData stores a value, so null stays available
        /// as a real value passed from the UI.
        /// </summary>
        protected object JustChangedValue = EventArgs.Empty;

        /// <summary>
        /// Maps each observed object along Path to the part of the path that remains from it. For
        /// "Customer.Address.City" that is root → "Customer.Address.City", Customer →
        /// "Address.City" and Address → "City". An object can appear only once, because Add throws
        /// on a duplicate key.
        /// </summary>
        protected Dictionary<INotifyPropertyChanged, string> HandlingContext = new Dictionary<INotifyPropertyChanged, string>();
        #endregion

        // ------------------------------------------------------------------------------------------------------------
        #region public prop
        public string ElementPropertyPath { get; set; }

        /// <summary>
        /// Dotted source path; each dot-separated segment gets its own PropertyChanged
        /// subscription, and null is treated as an empty path.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// </summary>
        protected internal proFormBase ProFormBase
        {
            get
            {
                if (this._proFormBase == null)
                {
                    if (!this._isFormSearched)
                    {
                        // The flag is set before the search, so a null result, or a call made
                        // while no element is stored, is not retried until Kill clears the flag.
                        this._isFormSearched = true;
                        if (this.uiElement != null)
                        {
                            this._proFormBase = UIHelper.FindAncestor<proFormBase>(this.uiElement);
                        }
                    }
                }

                return this._proFormBase;
            }
        }

        /// <summary>
        /// Gets or sets control that binding is binded to
        /// </summary>
        public virtual FrameworkElement UIElement
        {
            get
            {
                return this.uiElement;
            }

            internal set
            {
                if (value != null)
                {
                    // An explicit ElementPropertyPath is kept; only an empty one is filled from
                    // the registries. At this point the new element is not yet stored, so
                    // GetDefaultElementPropertyPath still sees the previous element.
                    if (string.IsNullOrEmpty(this.ElementPropertyPath))
                    {
                        this.ElementPropertyPath = this.GetDefaultElementPropertyPath(value);
                    }
                }

                if (this.uiElement != null)
                {
                    // Handlers are detached from the old element while it is still stored, because
                    // RemoveEventHandlers works on uiElement.
                    this.RemoveEventHandlers();
                }

                this.uiElement = value;
                // Attaches handlers to the new element; when value is null, both handler methods
                // do nothing.
                this.SetEventHandlers();

                if (value != null)
                {
                    // The element starts collapsed, and (below) disabled, when those properties
                    // are the target, until FromData writes the bound value into them.
                    if (this.ElementPropertyPath == "Visibility")
                    {
                        value.Visibility = Visibility.Collapsed;
                    }

                    if (this.ElementPropertyPath == "IsEnabled" && value is Control)
                    {
                        ((Control)value).IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or set trigger mode that determines when update source and target
        /// </summary>
        public proBindingTriggerMode Mode
        {
            get
            {
                return this._mode;
            }

            set
            {
                // Detaching must use the old mode, so it runs before _mode changes; attaching then
                // uses the new mode.
                this.RemoveEventHandlers();
                this._mode = value;
                this.SetEventHandlers();
            }
        }

        /// <summary>
        /// </summary>
        internal object CurrentDataContext
        {
            get
            {
                return this._currentDataContext;
            }

            set
            {
                var old = this._currentDataContext;
                // Unsubscribing reads _currentDataContext, so it must run before the field is
                // overwritten, or the old objects would keep calling this binding.
                this.RemoveHandlerForPropertyChangedEvent();
                this._currentDataContext = value;
                this.SetHandlerForPropertyChangedEvent();

                // Derived classes get the replaced context, which is null on the first assignment,
                // after the new one is already subscribed.
                this.CurrentDataContextChanged(old);
            }
        }
        #endregion

        /// <summary>
        /// </summary>
        private void RemoveEventHandlers()
        {
            if (this.uiElement != null)
            {
                // Mirrors SetEventHandlers case by case, so the handlers that were attached are
                // the ones detached. A Mode value not listed here attaches and detaches nothing.
                switch (this.Mode)
                {
                    case proBindingTriggerMode.Default:
                        this.ProcessInitializationForRegisteredControl(this.uiElement, false);
                        break;

                    case proBindingTriggerMode.OnKeyUpAndLostFocus:
                        this.SetupToKeyUpAndLostFocus(false);
                        break;

                    case proBindingTriggerMode.OnFocusChanged:
                        this.SetupToKeyUpAndLostFocus(false, false);
                        break;
                }
            }
        }

        #region public method
        /// <summary>
        /// </summary>
        public virtual void Bind()
        {
            if (this.uiElement != null)
            {
                // A null DataContext keeps the context that was stored before, instead of clearing
                // it; the target is still refreshed through FromData.
                if (this.uiElement.DataContext != null)
                {
                    this.CurrentDataContext = this.uiElement.DataContext;
                }

                this.FromData();
            }
        }

        /// <summary>
        /// Unbind and makes binding unusable. It also prepared to GC next time.
        /// </summary>
        public virtual void Kill()
        {
            // Unbind runs first because it clears the data context only while uiElement is still
            // set. Clearing UIElement afterwards detaches the UI handlers.
            this.Unbind();
            BoundControls.Remove(this);
            this._proFormBase = null;
            this._isFormSearched = false;

            this.UIElement = null;

            // Runs with no element stored. For proReadOnlyBinding this reads null and then writes
            // nothing.
            this.FromData();
        }

        #endregion

        #region protected virtual method
        protected virtual void CurrentDataContextChanged(object oldDataContext)
        {
        }

        /// <summary>
        /// </summary>
        internal virtual void Unbind()
        {
            // Assigning null unsubscribes every PropertyChanged handler along Path, and leaves the
            // stored element in place.
            if (this.uiElement != null)
            {
                this.CurrentDataContext = null;
            }
           
        }

        private void onUiElement_Loaded(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            // Dictionary.Add throws if this binding is still a key, so each Loaded needs the Kill
            // from a prior Unloaded to have removed it.
            BoundControls.Add(this, element);
            this.UIElement = element;

            // In the designer the element is stored but no data is read.
            if (!DesignerProperties.GetIsInDesignMode(this.UIElement))
            {
                this.Bind();
            }
        }

        private void onUIElement_Unloaded(object sender, RoutedEventArgs e)
        {
            // Does nothing if no element was stored, or in design mode.
            if (this.UIElement != null && !DesignerProperties.GetIsInDesignMode(this.UIElement))
            {
                this.Kill();
            }
        }

        /// <summary>
        /// </summary>
        private void SetEventHandlers()
        {
            // Default mode defers to the per-type registry. OnKeyUpAndLostFocus pushes on every
            // key release and on focus loss; OnFocusChanged pushes on focus loss only.
            if (this.uiElement != null)
            {
                switch (this.Mode)
                {
                    case proBindingTriggerMode.Default:

                        this.ProcessInitializationForRegisteredControl(this.uiElement, true);
                        break;

                    case proBindingTriggerMode.OnKeyUpAndLostFocus:
                        this.SetupToKeyUpAndLostFocus(true);
                        break;

                    case proBindingTriggerMode.OnFocusChanged:
                        this.SetupToKeyUpAndLostFocus(true, false);
                        break;
                }
            }
        }

        internal void Follow(FrameworkElement element)
        {
            // Only wires lifetime events; nothing binds until the element raises Loaded.
            element.Loaded += this.onUiElement_Loaded;
            element.Unloaded += this.onUIElement_Unloaded;
        }

        /// <summary>
        /// </summary>
        /// <param name="isInitializing">true</param>
        /// <param name="setupForKeyUp">true</param>
        private void SetupToKeyUpAndLostFocus(bool isInitializing, bool setupForKeyUp = true)
        {
            // KeyUp is optional, so OnFocusChanged can reuse this method with LostFocus alone.
            // Detaching passes the same flags, so it removes exactly what attaching added.
            if (setupForKeyUp)
            {
                if (isInitializing)
                {
                    this.uiElement.KeyUp += this.Element_KeyUp;
                }
                else
                {
                    this.uiElement.KeyUp -= this.Element_KeyUp;
                }
            }

            if (isInitializing)
            {
                this.uiElement.LostFocus += this.Element_FocusChanged;
            }
            else
            {
                this.uiElement.LostFocus -= this.Element_FocusChanged;
            }
        }

        protected virtual void FromData()
        {
        }

        protected virtual void ToData()
        {
        }

        /// <summary>
        /// Use it to set new value from UI to data context property
        /// </summary>
        /// <param name="value"></param>
        public void ProcessValueToData(object value)
        {
            // The value is stored before ToData runs, so an override of ToData can read it from
            // JustChangedValue instead of reading the element.
            this.JustChangedValue = value;
            this.ToData();
        }

        private void Element_FocusChanged(object sender, RoutedEventArgs e)
        {
            this.ToData();
        }

        /// <summary>
        /// </summary>
        /// <param name="sender">
        /// </param>
        /// <param name="e">
        /// </param>
        private void Element_KeyUp(object sender, KeyEventArgs e)
        {
            this.ToData();
        }

        /// <summary>
        /// </summary>
        /// <param name="frameworkElement">
        /// элемент для которого установить обработчики 
        /// </param>
        /// <param name="isInitializing">
        /// true если инициализируем, если false - деинициализируем
        /// </param>
        private void ProcessInitializationForRegisteredControl(FrameworkElement frameworkElement, bool isInitializing)
        {
            // Starts at the runtime type and climbs BaseType until a registered type is found. For
            // a CheckBox the chain reaches ButtonBase, so its Click pushes the value; for a
            // ComboBox it reaches Selector.
            Type type = frameworkElement.GetType();

            do
            {
                if (RegisteredControlsForBindingInitialization.ContainsKey(type))
                {
                    Action<UIElement, bool, proBindingBase> action = RegisteredControlsForBindingInitialization[type];
                    // Only the nearest registered action runs; registered ancestors higher in the
                    // chain are not also invoked.
                    action.Invoke(frameworkElement, isInitializing, this);

                    return;
                }

                type = type.BaseType;
            }
            while (type != null);

            throw new InvalidOperationException(
                "There is no default initialization action for control " + frameworkElement.GetType());
        }

        /// <summary>
        /// Регистрация действия по инициализации обработчиков для контрола
        /// </summary>
        /// <typeparam name="TElType">тип элемента интерфейса</typeparam>
        /// <param name="initializationAction">действие</param>
        /// <param name="reReregisterIfExists">перерегистрировать если существует</param>
        [SuppressMessage(
            "Microsoft.Design", 
            "CA1004:GenericMethodsShouldProvideTypeParameter",
            Justification = "Для пользователя это будет неудобно")]
        public static void RegisterControlForBindingInitialization<TElType>(
            Action<UIElement, bool, proBindingBase> initializationAction, bool reReregisterIfExists = true)
            where TElType : UIElement
        {
            // The key is the exact generic type, so registering a base type also covers every
            // subclass that has no nearer entry of its own.
            var def = typeof(TElType);
            if (RegisteredControlsForBindingInitialization.ContainsKey(def))
            {
                if (!reReregisterIfExists)
                {
                    throw new InvalidOperationException("Element is already registered for initialization");
                }

                // Re-registering replaces the existing entry. With reReregisterIfExists false, a
                // second registration of the same type throws instead.
                RegisteredControlsForBindingInitialization.Remove(def);
            }

            RegisteredControlsForBindingInitialization.Add(def, initializationAction);
        }

        /// <summary>
        /// </summary>
        /// <param name="propertyPath">The property path.</param>
        /// <param name="reReregisterIfExists">The re reregister if exists.</param>
        /// <typeparam name="TElType">
        ///     Здесь не получится использовать обощение
        /// </typeparam>
        [SuppressMessage(
            "Microsoft.Design", 
            "CA1004:GenericMethodsShouldProvideTypeParameter",
            Justification = "При обобщении функциональность ломается")]
        public static void RegisterDefaultElementPropertyPath<TElType>(string propertyPath, bool reReregisterIfExists = true)
            where TElType : UIElement
        {
            // Same replace-or-throw rule as the initialization registry; a nearer registered type
            // takes precedence over its ancestors.
            Type type = typeof(TElType);
            if (RegisteredDefaultPropertyPathes.ContainsKey(type))
            {
                if (!reReregisterIfExists)
                {
                    throw new InvalidOperationException("Element is already registered for default property path");
                }

                RegisteredDefaultPropertyPathes.Remove(type);
            }

            RegisteredDefaultPropertyPathes.Add(type, propertyPath);
        }

        /// <summary>
        /// </summary>
        private static void RegisterControlInitializing()
        {
            // default handlers for unknown component
            RegisterControlForBindingInitialization<UIElement>(
                (control, isInitializing, binding) => binding.SetupToKeyUpAndLostFocus(isInitializing));

            // selector
            RegisterControlForBindingInitialization<Selector>(
                (control, isInitializing, binding) =>
                    {
                        var element = (Selector)control;
                        if (isInitializing)
                        {
                            // Selection changes do not go through ToData directly; the handler
                            // extracts the selected value and passes it on through
                            // ProcessValueToData.
                            element.SelectionChanged += binding.ElementAsSelector_SelectionChanged;
                        }
                        else
                        {
                            element.SelectionChanged -= binding.ElementAsSelector_SelectionChanged;
                        }
                    }, 
                false);

            // CheckBox, RadioButton and other button types have no entry of their own, so they
            // resolve here and push their value on Click.
            RegisterControlForBindingInitialization<ButtonBase>(
                (control, isInitializing, binding) =>
                    {
                        var element = (ButtonBase)control;
                        if (isInitializing)
                        {
                            element.Click += binding.Element_MouseClick;
                        }
                        else
                        {
                            element.Click -= binding.Element_MouseClick;
                        }
                    });

            // A TextBox is registered directly, so it pushes on every text change rather than
            // through the UIElement fallback of KeyUp plus LostFocus.
            RegisterControlForBindingInitialization<TextBox>(
                (element, isInitializing, binding) =>
                    {
                        var textBox = (TextBox)element;
                        if (isInitializing)
                        {
                            textBox.TextChanged += binding.TextBoxOnTextChanged;
                        }
                        else
                        {
                            textBox.TextChanged -= binding.TextBoxOnTextChanged;
                        }
                    });
        }

        /// <summary>
        /// </summary>
        /// <param name="sender">
        /// </param>
        /// <param name="e">
        /// </param>
        private void TextBoxOnTextChanged(object sender, TextChangedEventArgs e)
        {
            this.ToData();
        }

        /// <summary>
        /// </summary>
        /// <param name="sender">
        /// </param>
        /// <param name="e">
        /// </param>
        private void Element_MouseClick(object sender, RoutedEventArgs e)
        {
            this.ToData();
        }

        /// <summary>
        /// </summary>
        /// <param name="sender">
        /// </param>
        /// <param name="e">
        /// </param>
        private void ElementAsSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var selector = (Selector)sender;
                // Only the first added item is used; the property named by SelectedValuePath is
                // read from it.
                object value = e.AddedItems[0].GetProperty(selector.SelectedValuePath);
                this.ProcessValueToData(value);
            }
            catch (IndexOutOfRangeException)
            {
            }
        }

        /// <summary>
        /// </summary>
        private static void RegisterDefaultPropertyPathesForBuiltInElements()
        {
            // These are the fallback target properties when ElementPropertyPath is empty.
            RegisterDefaultElementPropertyPath<TextBlock>("Text");
            RegisterDefaultElementPropertyPath<TextBox>("Text");
            RegisterDefaultElementPropertyPath<Selector>("SelectedValue");
            // CheckBox and RadioButton get their own entries because both derive from ButtonBase.
            // Without these entries they would resolve to "Content" rather than "IsChecked".
            RegisterDefaultElementPropertyPath<CheckBox>("IsChecked");
            RegisterDefaultElementPropertyPath<RadioButton>("IsChecked");
            RegisterDefaultElementPropertyPath<ButtonBase>("Content");
            RegisterDefaultElementPropertyPath<Image>("Source");
        }

        /// <summary>
        /// </summary>
        /// <param name="type">The element type.</param>
        /// <returns>
        /// </returns>
        private static string SearchForUIElementDefaultPropertyPath(Type type)
        {
            // Returns the path of the nearest registered ancestor; for example, a ListBox resolves
            // to the Selector entry "SelectedValue". It returns null when no type in the chain is
            // registered.
            do
            {
                if (RegisteredDefaultPropertyPathes.ContainsKey(type))
                {
                    return RegisteredDefaultPropertyPathes[type];
                }

                type = type.BaseType;
            }
            while (type != null);

            return null;
        }

        /// <summary>
        /// </summary>
        /// <param name="element">
        ///     the element
        /// </param>
        /// <returns>
        ///     default element property path
        /// </returns>
        protected virtual string GetDefaultElementPropertyPath(FrameworkElement element)
        {
            Type elementType = element.GetType();
            // Sources are tried in order, and the first non-empty name wins: the registry, then
            // UIHelper, then the type's ContentPropertyAttribute, then a property among its
            // default members.
            string propertyPath = SearchForUIElementDefaultPropertyPath(elementType);
            if (propertyPath != null)
            {
                return propertyPath;
            }

            propertyPath = UIHelper.GetDefaultElementPath(element);
            if (propertyPath != null)
            {
                return propertyPath;
            }

            // The attribute lookup includes inherited attributes, so a control without its own
            // content property uses its ancestor's.
            var contentProperty =
                elementType.GetCustomAttributes(typeof(ContentPropertyAttribute), true).SingleOrDefault() as
                ContentPropertyAttribute;
            if (contentProperty != null)
            {
                string contentPropertyName = contentProperty.Name;
                if (!string.IsNullOrEmpty(contentPropertyName))
                {
                    return contentPropertyName;
                }
            }

            foreach (var defaultMember in elementType.GetDefaultMembers())
            {
                if (defaultMember.MemberType == MemberTypes.Property)
                {
                    string defaultMemberName = defaultMember.Name;
                    if (!string.IsNullOrEmpty(defaultMemberName))
                    {
                        return defaultMemberName;
                    }
                }
            }

            // With no default found, this throws only while an element is stored outside design
            // mode; otherwise it returns null, and the path stays empty.
            if (this.UIElement != null && !DesignerProperties.GetIsInDesignMode(this.UIElement))
            {
                throw new KeyNotFoundException("You must register default property for " + elementType.FullName);
            }

            return null;
        }

        /// <summary>
        /// </summary>
        private void SetHandlerForPropertyChangedEvent()
        {
            // Subscribes the whole chain from the current context along Path; with no context,
            // nothing is subscribed.
            if (this._currentDataContext != null)
            {
                this.BindPropertyChanged(this._currentDataContext, this.Path);
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="currentDataContext">The current data context.</param>
        /// <param name="path">The path.</param>
        private void BindPropertyChanged(object currentDataContext, string path)
        {
            if (path == null)
            {
                // An empty path registers the object under "", and dataContext_PropertyChanging
                // then reacts to every property change on it.
                path = string.Empty;
            }

            this.SimpleBindPropertyChanged(currentDataContext, path);

            // Recurses one segment at a time. Each object is registered with the path that remains
            // from it, then the next segment's value is read and subscribed with the rest of the
            // path.
            int index = path.IndexOf(".", StringComparison.InvariantCulture);
            if (index == -1)
            {
                return;
            }

            string firstPart = path.Substring(0, index);

            object first = currentDataContext.GetProperty(firstPart);
            string endPart = path.Substring(index + 1);

            this.BindPropertyChanged(first, endPart);
        }

        /// <summary>
        /// </summary>
        /// <param name="sender">
        /// </param>
        /// <param name="e">
        /// </param>
        private void dataContext_PropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            string triggeredProperty;
            var sendedContext = sender as INotifyPropertyChanged;
            // Objects that are not in HandlingContext are ignored, which covers events arriving
            // after an unsubscribe.
            if (sendedContext != null &&
                this.HandlingContext.TryGetValue(sendedContext, out triggeredProperty))
            {
                // Если пользователь назначен на конкретное изменения в строке пути
                // или не назначен вовсе, то обновляем
                if (triggeredProperty == e.PropertyName || string.IsNullOrEmpty(triggeredProperty))
                {
                    // передаем его подписчикам
                    InvokeDataContextPropertyChanged(sender, e);

                    // и отдаем на потребление binding'у
                    this.dataContext_PropertyChanged(sender, e);
                }
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="sender">
        /// </param>
        /// <param name="e">
        /// </param>
        protected virtual void dataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // By default a data change simply re-reads the source into the target.
            this.UpdateTarget();
        }

        /// <summary>
        /// Public method for backward usage
        /// </summary>
        public void UpdateTarget()
        {
            // Same as FromData; it is public so that code outside the binding can force a refresh.
            this.FromData();
        }

        /// <summary>
        /// Public methodfor backward usage
        /// </summary>
        public void UpdateSource()
        {
            this.ToData();
        }

        #endregion

        #region Events
        /// <summary>
        /// Raised before the binding updates its own target, with the original sender and event
        /// args.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs> DataContextPropertyChanged;

        /// <summary>
        /// </summary>
        /// <param name="sender">
        /// </param>
        /// <param name="e">
        /// </param>
        protected void InvokeDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The delegate is copied to a local, so a subscriber removed at the same time cannot
            // leave a null to be invoked.
            var handler = this.DataContextPropertyChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="currentDataContext">The current data context.</param>
        /// <param name="path">The path.</param>
        private void SimpleBindPropertyChanged(object currentDataContext, string path)
        {
            var context = currentDataContext as INotifyPropertyChanged;
            if (context != null)
            {
                // Subscribing and recording happen together, and SimpleUnbindPropertyChanged
                // reverses both.
                context.PropertyChanged += this.dataContext_PropertyChanging;
                this.HandlingContext.Add(context, path);
            }
        }
        /// <summary>
        /// </summary>
        /// <param name="currentDataContext">The current data context.</param>
        /// <param name="path">The path.</param>
        private void UnbindPropertyChanged(object currentDataContext, string path)
        {
            // Mirrors BindPropertyChanged segment by segment, so each object subscribed there is
            // released here.
            if (path == null)
            {
                path = string.Empty;
            }

            this.SimpleUnbindPropertyChanged(currentDataContext);

            int index = path.IndexOf(".", StringComparison.InvariantCulture);
            if (index == -1)
            {
                return;
            }

            string firstPart = path.Substring(0, index);

            // The object subscribed for the path remainder is taken first, as an intermediate
            // property may have changed since; the current object graph is read otherwise.
            string endPart = path.Substring(index + 1);
            object first = this.HandlingContext.FirstOrDefault(p => p.Value == endPart).Key
                ?? currentDataContext.GetProperty(firstPart);

            this.UnbindPropertyChanged(first, endPart);
        }

        /// <summary>
        /// </summary>
        /// <param name="currentDataContext">The current data context.</param>
        private void SimpleUnbindPropertyChanged(object currentDataContext)
        {
            // Objects that do not implement INotifyPropertyChanged were never subscribed, so they
            // are skipped.
            var context = currentDataContext as INotifyPropertyChanged;
            if (context != null)
            {
                context.PropertyChanged -= this.dataContext_PropertyChanging;
                this.HandlingContext.Remove(context);
            }
        }

        /// <summary>
        /// </summary>
        private void RemoveHandlerForPropertyChangedEvent()
        {
            // Must run while _currentDataContext still holds the old object; the
            // CurrentDataContext setter calls it before assigning the new value.
            if (this._currentDataContext != null)
            {
                this.UnbindPropertyChanged(this._currentDataContext, this.Path);
            }
        }
        #endregion
    }
}
