namespace Vortex
{
    /// <summary>
    /// Encapsulates a single time-base event extended with custom user data.
    /// </summary>
    public class TimeEvent
    {
        /// <summary>
        /// The class name is free-form and is never checked, so null or duplicate names are kept as
        /// given.
        /// </summary>
        private string _className;
        private object _userData;
        protected EventStatusCallback _callback;

        /// <summary>
        /// Creates new instance of TimeEvent class.
        /// </summary>
        /// <param name="callback">Callback method that is invoked in case of timer shot.</param>
        public TimeEvent(EventStatusCallback callback)
            : this(null, null, callback)
        {
        }

        /// <summary>
        /// Creates new instance of <see cref="TimeEvent" /> class.
        /// </summary>
        /// <param name="eventData">User data that is packed to event instance itself.</param>
        /// <param name="callback">Callback method that is invoked in case of timer shot.</param>
        public TimeEvent(object eventData, EventStatusCallback callback)
            : this(null, eventData, callback)
        {
        }

        /// <summary>
        /// Creates new instance of <see cref="TimeEvent" /> class.
        /// </summary>
        /// <param name="className">Custom name of this event type.</param>
        /// <param name="callback">Callback method that is invoked in case of timer shot.</param>
        public TimeEvent(string className, EventStatusCallback callback)
            : this(className, null, callback)
        {

        }

        /// <summary>
        /// Creates new instance of <see cref="TimeEvent" /> class.
        /// </summary>
        /// <param name="className">Custom name of this event type.</param>
        /// <param name="userData">User data that is packed to event instance itself.</param>
        /// <param name="callback">Callback method that is invoked in case of timer shot.</param>
        public TimeEvent(string className, object userData, EventStatusCallback callback)
        {
            // The callback is the only required argument. Every other constructor forwards here,
            // so all of them reject a null callback, while className and userData may be null.
            if (null == callback) throw new System.ArgumentNullException("callback");

            _className = className;
            _userData = userData;
            _callback = callback;
        }

        /// <summary>
        /// Gets or sets this event type name.
        /// </summary>
        public string ClassName
        {
            get { return _className; }
            set { _className = value; }
        }

        /// <summary>
        /// Gets or sets custom user data that is packed within event instance.
        /// </summary>
        public object UserData
        {
            get { return _userData; }
            set { _userData = value; }
        }

        /// <summary>
        /// Gets or sets this event callback method.
        /// </summary>
        public EventStatusCallback Callback
        {
            // Only the constructor checks the callback for null.
            get { return _callback; }
            set { _callback = value; }
        }
    }
}
