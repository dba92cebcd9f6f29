namespace Vortex.SceneGraph
{
    /// <summary>
    /// Represents base event information, including event target.
    /// </summary>
    public class EventInfo
    {
        private Element _target;
        /// <summary>
        /// Initializes instance.
        /// </summary>
        /// <param name="eventTarget">Event target.</param>
        public EventInfo(Element eventTarget)
        {
            _target = eventTarget;
        }
        /// <summary>
        /// Event target.
        /// </summary>
        public Element Target
        {
            get { return _target; }
        }
    }

    /// <summary>
    /// Holds input event information.
    /// </summary>
    public abstract class InputEventInfo : EventInfo
    {
        /// <summary>
        /// Snapshot of the buttons and modifiers at the moment the event was raised.
        /// </summary>
        private Input.KeyStates _keyStates;
        /// <summary>
        /// Initializes event information.
        /// </summary>
        /// <param name="eventTarget">Event target.</param>
        /// <param name="keyStates">Input event key states.</param>
        protected InputEventInfo(Element eventTarget, Input.KeyStates keyStates)
            : base(eventTarget)
        {
            _keyStates = keyStates;
        }
        /// <summary>
        /// Raw key state bitmask. Not recomended to use.
        /// </summary>
        public Input.KeyStates KeyStates
        {
            get { return _keyStates; }
        }
        /// <summary>
        /// Tests left mouse button state.
        /// </summary>
        public bool IsLeftButtonDown
        {
            // Mouse buttons and modifier keys share one bitmask, so the helpers below can be
            // combined through HasStates.
            get { return HasStates(Input.KeyStates.LeftButton); }
        }
        /// <summary>
        /// Tests right mouse button state.
        /// </summary>
        public bool IsRightButtonDown
        {
            get { return HasStates(Input.KeyStates.RightButton); }
        }
        /// <summary>
        /// Tests middle mouse button state.
        /// </summary>
        public bool IsMiddleButtonDown
        {
            get { return HasStates(Input.KeyStates.MiddleButton); }
        }
        /// <summary>
        /// Tests Control button state.
        /// </summary>
        public bool IsControlDown
        {
            get { return HasStates(Input.KeyStates.Control); }
        }
        /// <summary>
        /// Tests Shift key state.
        /// </summary>
        public bool IsShiftDown
        {
            get { return HasStates(Input.KeyStates.Shift); }
        }
        /// <summary>
        /// Tests Alt key state.
        /// </summary>
        public bool IsAltDown
        {
            get { return HasStates(Input.KeyStates.Alt); }
        }
        /// <summary>
        /// Tests for a specific state.
        /// </summary>
        /// <param name="keyStates">States to test.</param>
        /// <returns>Returns true if specified states is down.</returns>
        public bool HasStates(Input.KeyStates keyStates)
        {
            // True only when every requested flag is set: asking for Control|Shift fails if only
            // Control is down. An empty mask always returns true. The cast means only the low 16
            // bits of the flags are compared.
            return ((ushort)(_keyStates & keyStates)) == (ushort)keyStates;
        }
    }
}
