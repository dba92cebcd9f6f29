/*
 * Provides the base node of a 2D scene graph. Each element owns an ordered child list, a parent
 * link and a cached reference to its nearest ancestor BaseScene, and it builds a local Transform2D
 * from location, origin, scale and rotation. Attaching or detaching through AddChild, RemoveChild
 * or Parent runs the added or removed hook over the whole subtree, which refreshes the cached
 * scene and resets the style. Drawing walks the tree in child order with each element's transform
 * pushed on the canvas, while hit testing walks it in reverse so the last-drawn child is found
 * first. Mouse, keyboard and focus Process methods raise the public events and update the hover,
 * press and focus flags, and every change to those flags, the id, the class or the enabled state
 * calls Style.Discard.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Vortex.Drawing;
using Vortex.Input;
using Vortex.SceneGraph.CSS;

namespace Vortex.SceneGraph
{
    /// <summary>
    ///
    /// </summary>
    public abstract class Element: IStyledElement, ITransform
    {
        #region # Variables

        /// <summary>
        /// Ordered children; list order is draw order, and FindElementAtPoint tests them in
        /// reverse. Only AddChild and RemoveChild change it.
        /// </summary>
        private List<Element>    _children                = new List<Element>();

        /// <summary>
        /// Written only by AddChild and RemoveChild, so it always matches the parent's _children
        /// list; the Parent setter routes through those methods.
        /// </summary>
        private Element          _parent                  = null;
        /// <summary>
        /// Nearest ancestor BaseScene, cached by ElementIsAddedToGraph and cleared by
        /// ElementIsRemovedFromGraph; null while the element is detached.
        /// </summary>
        private BaseScene        _elementScene            = null;
        private string           _id                      = null;
        private string           _className               = null;
        private ElementStyle     _elementStyle            = null;

        /// <summary>
        /// Inputs to ComputeTransform; every setter that changes one of these recomputes _transform
        /// straight away.
        /// </summary>
        private Vector2          _location                = Vector2.Zero;
        private Vector2          _origin                  = Vector2.Zero;
        private Vector2          _scale                   = Vector2.Unit;
        private float            _rotation                = 0f;
        /// <summary>
        /// Local transform derived from the four fields above; it is never set directly.
        /// </summary>
        private Transform2D      _transform               = Transform2D.Identity;

        /// <summary>
        /// Interaction flags read by GetElementStates; their property setters call Style.Discard
        /// when a value changes.
        /// </summary>
        private bool             _isHovered               = false;
        private bool             _isFocused               = false;
        private bool             _isPressed               = false;
        /// <summary>
        /// A transient element is never returned as a hit by FindElementAtPoint itself, though its
        /// children still can be.
        /// </summary>
        private bool             _isTransient             = false;

        private bool             _isEnabled               = true;
        private bool             _isVisible               = true;
        private bool             _isFocusable             = false;
        private bool             _eventBubblingEnabled    = false;

        private GameCursor       _cursor                  = GameCursor.Default;

        #endregion


        #region # Interface Constructor

        /// <summary>
        ///
        /// </summary>
        public Element()
        {
            // Builds _transform from the default field values; it is private and reads only
            // fields, so running it before _elementStyle exists is fine.
            this.ComputeTransform();

            // The style receives this element, and later Discard calls go through it whenever id,
            // class or state change.
            this._elementStyle     = new ElementStyle( this );
        }

        #endregion

        #region # CSS Section

        /// <summary>
        ///
        /// </summary>
        public ElementStyle Style
        {
            get { return this._elementStyle; }
        }

        /// <summary>
        ///
        /// </summary>
        public virtual StyleSheet StyleSheet
        {
            get
            {
                // Resolved through the cached scene, so this is null for an element that is not
                // under a BaseScene.
                BaseScene baseScene = this.Scene;

                return ( null != baseScene ? baseScene.StyleSheet : null );
            }
        }

        /// <summary>
        ///
        /// </summary>
        public string Id
        {
            get { return this._id; }
            set
            {
                // Compares before assigning so that setting the same id again does not call
                // Style.Discard.
                if( this._id != value )
                {
                    this._id = value;
                    this.Style.Discard();
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        public string Class
        {
            get { return this._className; }
            set
            {
                // The whole string is the class value; FindElements by class compares it with
                // plain equality, so "a b" does not match "a".
                if( this._className != value )
                {
                    this._className = value;
                    this.Style.Discard();
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<StyleState> GetElementStates()
        {
            // Yields exactly one state. Disabled wins over everything; otherwise the order is
            // Pressed, Hovered, Focused, then Default. For example, an enabled element that is
            // both hovered and focused yields only Hovered.
            if( this.IsEnabled )
            {
                if( this.IsPressed)
                {
                    yield return StyleState.Pressed;
                }
                else if( this.IsHovered )
                {
                    yield return StyleState.Hovered;
                }
                else if( this.IsFocused )
                {
                    yield return StyleState.Focused;
                }
                else
                {
                    yield return StyleState.Default;
                }
            }
            else
            {
                yield return StyleState.Disabled;
            }
        }

        /// <summary>
        ///
        /// </summary>
        protected virtual void ElementStyleChanged()
        {
            // subclasses can override this method to adjust the style properties in any shape or form, etc.
        }

        /// <summary>
        ///
        /// </summary>
        protected virtual void ElementIsAddedToGraph()
        {
            // Runs for the child and for each of its descendants after _parent has been set, so
            // the upward walk in GetElementScene already passes through the new parent.
            this._elementScene     = this.GetElementScene();

            this.Style.Discard();
        }

        /// <summary>
        ///
        /// </summary>
        protected virtual void ElementIsRemovedFromGraph()
        {
            // Clearing the flags through their setters calls Style.Discard for each flag that
            // changes, and leaves no stale hover or press on a detached element.
            this.IsFocused         = false;
            this.IsPressed         = false;
            this.IsHovered         = false;
            this._elementScene     = null;

            this.Style.Discard();
        }

        #endregion

        #region # Scene Related Section

        /// <summary>
        ///
        /// </summary>
        public virtual BaseScene Scene
        {
            get { return this._elementScene; }
        }

        #endregion

        #region # Hierarchical Section

        /// <summary>
        ///
        /// </summary>
        public IEnumerable<Element> Children
        {
            // Returns the live list, so enumerating it while AddChild or RemoveChild runs on this
            // element throws.
            get { return this._children; }
        }

        /// <summary>
        ///
        /// </summary>
        public int ChildrenCount
        {
            get{ return this._children.Count; }
        }

        /// <summary>
        ///
        /// </summary>
        public bool HasChildren
        {
            get { return this._children.Count > 0; }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Element this[int index]
        {
            // Indexes _children directly; an index outside 0 to ChildrenCount-1 throws
            // ArgumentOutOfRangeException.
            get { return this._children[ index ]; }
        }

        /// <summary>
        ///
        /// </summary>
        protected virtual BaseScene GetElementScene()
        {
            // Starts from the parent, not from this element, so a BaseScene finds its nearest
            // enclosing scene rather than itself; the result is null when no ancestor is a
            // BaseScene.
            Element currentElement = this.Parent;
            while( null != currentElement )
            {
                BaseScene currentBaseScene = currentElement as BaseScene;
                if( null != currentBaseScene )
                {
                    return currentBaseScene;
                }

                currentElement = currentElement.Parent;
            }

            return null;
        }

        /// <summary>
        ///
        /// </summary>
        /// <returns></returns>
        public IEnumerable<T> GetChildren<T>()
            where T : Element
        {
            // Direct children only, and subclasses of T count, unlike the FindElements overloads
            // that default to an exact type match.
            Type childType = typeof( T );

            foreach( Element childItem in this.Children )
            {
                if( childType.IsInstanceOfType( childItem ) )
                {
                    yield return childItem as T;
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        public Element Parent
        {
            get { return this._parent; }
            set
            {
                // Detaches from the old parent first; after that _parent is null, so the check at
                // the start of AddChild does not remove the element a second time. Setting the
                // current parent again moves the element to the end of the list and runs the
                // removed and added hooks.
                if( null != this._parent )
                {
                    this._parent.RemoveChild( this );
                }

                if( null != value )
                {
                    value.AddChild( this );
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="childElement"></param>
        public void AddChild( Element childElement )
        {
            // A null childElement throws NullReferenceException here. A child already under this
            // element is removed and then appended again, so it moves to the end of the list.
            if( null != childElement.Parent )
            {
                childElement.Parent.RemoveChild( childElement );
            }

            // The list entry and _parent are set before the hooks run, so each hook sees the
            // finished link.
            this._children.Add( childElement );
            childElement._parent = this;
            // ForEachElement visits in pre-order, so the child's hook runs before its descendants'
            // hooks.
            childElement.ForEachElement( ( element ) =>
            {
                element.ElementIsAddedToGraph();
            });
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="childElement"></param>
        public bool RemoveChild( Element childElement )
        {
            // Returns false and runs no hooks when the element is not a direct child.
            if( this._children.Remove( childElement ) )
            {
                // The hooks run while _parent still points here; the link is cleared only
                // afterwards.
                childElement.ForEachElement( ( element ) =>
                {
                    element.ElementIsRemovedFromGraph();
                });

                childElement._parent = null;
                return true;
            }

            return false;
        }

        /// <summary>
        ///
        /// </summary>
        public void RemoveAllChildren()
        {
            // Takes a copy because RemoveChild changes _children, and removing from the list being
            // walked would skip or throw.
            Element[] elements = this._children.ToArray();
            for( int elementIndex = 0; elementIndex < elements.Length; ++elementIndex )
            {
                Element childElement = elements[ elementIndex ];
                this.RemoveChild( childElement );
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="callback"></param>
        public void ForEachElement( ElementCallbackHandler callback )
        {
            // Visits this element first and then each subtree in child order, which is depth-first
            // pre-order.
            if( null == callback )
            {
                throw new ArgumentNullException( "callback" );
            }

            // A callback must not add or remove children of an element that is being visited,
            // because the foreach over _children would then throw.
            callback( this );

            foreach( Element childItem in this._children )
            {
                childItem.ForEachElement( callback );
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="elementId"></param>
        /// <returns></returns>
        public Element FindElementById( string elementId )
        {
            // Searches descendants only, not this element, and accepts any Element subtype. It
            // returns the first match in pre-order after the full search has run. Because string
            // equality is used, a null elementId matches the first descendant whose Id is null.
            var result = this.FindElements<Element>( ( obj ) => elementId == obj.Id, false, true );
            if( 0 < result.Count )
            {
                return result[ 0 ];
            }

            return null;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="exactTypeMatch"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        public ElementCollection<T> FindElements<T>( bool exactTypeMatch, bool recursive )
            where T : Element
        {
            // A rule that always returns true, so only the type test and the recursion flag filter
            // the results.
            return this.FindElements<T>( ( obj ) => true, exactTypeMatch, recursive );
        }

        /// <summary>
        /// Finds exact type elements.
        /// </summary>
        /// <param name="recursive"></param>
        /// <returns></returns>
        public ElementCollection<T> FindElements<T>( bool recursive )
            where T : Element
        {
            // Defaults to an exact runtime type match, so instances of subclasses of T are left
            // out.
            return this.FindElements<T>( true, recursive );
        }

        /// <summary>
        /// Recursively finds exact type elements.
        /// </summary>
        /// <returns></returns>
        public ElementCollection<T> FindElements<T>()
            where T : Element
        {
            return this.FindElements<T>( true, true );
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="className"></param>
        /// <param name="exactTypeMatch"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        public ElementCollection<T> FindElements<T>( string className, bool exactTypeMatch, bool recursive )
            where T : Element
        {
            // A null className matches the elements whose Class is null.
            return this.FindElements<T>( ( obj ) => className == obj.Class, exactTypeMatch, recursive );
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="className"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        public ElementCollection<T> FindElements<T>( string className, bool recursive )
            where T : Element
        {
            return this.FindElements<T>( className, true, recursive );
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public ElementCollection<T> FindElements<T>( string className )
            where T : Element
        {
            return this.FindElements<T>( className, true, true );
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="exactTypeMatch"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        public ElementCollection<T> FindElements<T>( object tag, bool exactTypeMatch, bool recursive )
            where T : Element
        {
            // object.Equals handles null on either side, so a null tag matches the elements whose
            // Tag is null.
            return this.FindElements<T>( ( obj ) => object.Equals( tag, obj.Tag ), exactTypeMatch, recursive );
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="exactTypeMatch"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        public ElementCollection<T> FindElements<T>( Predicate<T> rule, bool exactTypeMatch, bool recursive )
            where T : Element
        {
            // Every public overload ends here; the search starts at this element's children and
            // never includes this element itself.
            ElementCollection<T> result = new ElementCollection<T>();
            FindElementsByRule<T>( this, rule, exactTypeMatch, recursive, result );
            return result;
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        public ElementCollection<T> FindElements<T>( Predicate<T> rule, bool recursive )
            where T : Element
        {
            return this.FindElements<T>( rule, true, recursive );
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        public ElementCollection<T> FindElements<T>( Predicate<T> rule )
            where T : Element
        {
            return this.FindElements<T>( rule, true, true );
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="scopeElement"></param>
        /// <param name="rule"></param>
        /// <param name="exactTypeMatch"></param>
        /// <param name="recursive"></param>
        /// <param name="result"></param>
        private static void FindElementsByRule<T>( Element scopeElement, Predicate<T> rule, bool exactTypeMatch, bool recursive, ElementCollection<T> result )
            where T : Element
        {
            Type searchType = typeof( T );

            // Results come in pre-order: a matching child is added before any of its descendants.
            foreach( Element childItem in scopeElement.Children )
            {
                Type childType = childItem.GetType();
                // With exactTypeMatch a subclass of T is rejected; otherwise any type assignable
                // to T passes.
                if( exactTypeMatch ? childType.Equals( searchType ) : searchType.IsAssignableFrom( childType ) )
                {
                    // The type test above guarantees that this cast succeeds, so the rule only
                    // ever sees elements of type T.
                    T typedItem = (T)childItem;
                    if( rule( typedItem ) )
                    {
                        result.Add( typedItem );
                    }
                }

                // The search descends into every child, including children that failed the type
                // test or the rule.
                if( recursive && childItem.HasChildren )
                {
                    FindElementsByRule<T>( childItem, rule, exactTypeMatch, true, result );
                }
            }
        }

        #endregion

        #region # Positional Section

        /// <summary>
        ///
        /// </summary>
        public virtual Vector2 Location
        {
            get{ return this._location; }
            set
            {
                // Each setter recomputes the whole transform at once, so Transform always matches
                // the current fields.
                this._location       = value;
                this.ComputeTransform();
            }
        }

        /// <summary>
        ///
        /// </summary>
        public virtual float LocationX
        {
            get{ return this._location.X; }
            set
            {
                // This works because _location is a field; a Vector2 read through a property would
                // be a copy, and changing its X would not reach the element.
                this._location.X     = value;
                this.ComputeTransform();
            }
        }

        /// <summary>
        ///
        /// </summary>
        public virtual float LocationY
        {
            get{ return this._location.Y; }
            set
            {
                this._location.Y     = value;
                this.ComputeTransform();
            }
        }

        /// <summary>
        ///
        /// </summary>
        public virtual Vector2 Origin
        {
            get{ return this._origin; }
            set
            {
                this._origin         = value;
                this.ComputeTransform();
            }
        }

        /// <summary>
        ///
        /// </summary>
        public virtual Vector2 Scale
        {
            get{ return this._scale; }
            set
            {
                this._scale          = value;
                this.ComputeTransform();
            }
        }

        /// <summary>
        ///
        /// </summary>
        public virtual float Rotation
        {
            get{ return this._rotation; }
            set
            {
                this._rotation       = value;
                this.ComputeTransform();
            }
        }

        /// <summary>
        ///
        /// </summary>
        public Transform2D Transform
        {
            get{ return this._transform; }
        }

        /// <summary>
        ///
        /// </summary>
        public Transform2D ScreenTransform
        {
            get
            {
                // Begins with the local transform and appends each ancestor's transform in turn.
                // For example, a child at location (5,0) under a parent at (100,0), neither scaled
                // nor rotated, ends up with a screen translation of (105,0).
                Transform2D resultTransform = this._transform;

                Element parentElement       = this.Parent;
                while( null != parentElement )
                {
                    // Each parent's transform is multiplied after the one gathered so far, which
                    // matches the left-to-right order that ComputeTransform uses. A BaseScene
                    // ancestor's own transform is included too.
                    resultTransform         = resultTransform * parentElement.Transform;
                    parentElement           = parentElement.Parent;
                }

                return resultTransform;
            }
        }

        /// <summary>
        ///
        /// </summary>
        private void ComputeTransform()
        {
            // Transform2D is a struct, so these locals are uninitialised until the Create calls
            // fill them or each field is assigned.
            Transform2D preTransform, postTransform;
            Transform2D scaling, rotation, translationO, translationL;

            // Scaling.
            Transform2D.CreateScaling( ref this._scale, out scaling );

            // Rotation.
            Transform2D.CreateRotation( this._rotation, out rotation );

            // O & L translations.
            Transform2D.CreateTranslation( ref this._origin, out translationO );
            Transform2D.CreateTranslation( ref this._location, out translationL );

            // Pre Translation.
            preTransform.M11         = translationO.M11;
            // The pre-transform copies the linear part of the origin translation and negates its
            // offset, which gives a translation by minus the origin.
            preTransform.M12         = translationO.M12;
            preTransform.M21         = translationO.M21;
            preTransform.M22         = translationO.M22;
            preTransform.TX          = -translationO.TX;
            preTransform.TY          = -translationO.TY;

            // Post Translation.
            postTransform            = preTransform * scaling * rotation * translationL * translationO;

            // The product is read left to right: shift by minus origin, scale, rotate, shift by
            // location, then shift back by origin. With origin (10,0), unit scale, no rotation and
            // location (5,5), the point (10,0) goes to (0,0), then (5,5), then (15,5).
            this._transform          = postTransform;
        }

        #endregion

        #region # Miscellaneous Properties

        /// <summary>
        ///
        /// </summary>
        public object Tag
        {
            get; set;
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsVisible
        {
            get{ return this._isVisible; }
            set{ this._isVisible = value; }
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsTransient
        {
            get{ return this._isTransient; }
            set{ this._isTransient = value; }
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsEnabled
        {
            get{ return this._isEnabled; }
            set
            {
                // Acts only on a real change, so setting the same value does not call
                // Style.Discard.
                if( this._isEnabled != value )
                {
                    this._isEnabled = value;
                    this.Style.Discard();

                    // Disabling clears hover, press and focus through their setters. Enabling
                    // again does not restore them; they return only with new input.
                    if( false == value )
                    {
                        this.IsHovered     = false;
                        this.IsPressed     = false;
                        this.IsFocused     = false;
                    }
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsFocusable
        {
            get{ return this._isFocusable; }
            set{ this._isFocusable = value; }
        }

        /// <summary>
        ///
        /// </summary>
        public GameCursor Cursor
        {
            get
            {
                // The cursor comes from the computed style; when the style gives null,
                // GameCursor.Default is used.
                GameCursor result = this.Style.Get<GameCursor>( Styles.Cursor ) ?? GameCursor.Default;
                return result;
            }
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsEventBubblingEnabled
        {
            get{ return this._eventBubblingEnabled; }
            set{ this._eventBubblingEnabled = value; }
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsHovered
        {
            get{ return this._isHovered; }
            // Only subclasses set this flag directly; from outside it changes through the Process
            // methods, IsEnabled, or removal from the graph.
            protected set
            {
                if( this._isHovered != value )
                {
                    this._isHovered = value;
                    this.Style.Discard();
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsFocused
        {
            get{ return this._isFocused; }
            protected set
            {
                if( this._isFocused != value )
                {
                    this._isFocused = value;
                    this.Style.Discard();
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        public bool IsPressed
        {
            get{ return this._isPressed; }
            protected set
            {
                if( this._isPressed != value )
                {
                    this._isPressed = value;
                    this.Style.Discard();
                }
            }
        }

        #endregion

        #region # Hierarchical Transformation (IReadOnlyTransform Section)
        
        /// <summary>
        ///
        /// </summary>
        /// <param name="transform"></param>
        public void GetTransform( out Transform2D transform )
        {
            // Hands out the local transform only; ScreenTransform is the one that includes the
            // ancestors.
            transform = this._transform;
        }

        #endregion

        #region # Graphics Section

        /// <summary>
        ///
        /// </summary>
        public virtual Rect ElementBounds
        {
            // Hit testing uses this through ContainsPoint, so a subclass that draws something else
            // overrides it to match.
            get { return Rect.FromPoint( Vector2.Zero, new Vector2( 20f, 20f ) ); }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public virtual bool ContainsPoint( Vector2 point )
        {
            // The point is in this element's local space, which is what FindElementAtPoint passes
            // in.
            return this.ElementBounds.Contains( point );
        }

        /// <summary>
        /// Recursively transforms a point from current space into all descendent spaces down the graph;
        /// and returns an element that contains that point.
        ///
        /// Should be called during hit-testing scene elements.
        /// </summary>
        /// <param name="point"></param>
        public Element FindElementAtPoint( Vector2 point )
        {
            if( this.IsVisible )
            {
                // The incoming point is in the parent's space; this maps it into the local space,
                // which the children then receive as their parent's space.
                Vector2 pointInCurrentSpace = this._transform.ReverseMultiply( point );

                // Children are tested from last to first, the reverse of draw order, so the child
                // drawn on top wins. For example, with a parent at location (100,100) and an
                // untransformed child that keeps the default 20x20 bounds, the point (110,105)
                // becomes (10,5) and hits the child.
                for( int i = this.ChildrenCount - 1; i >= 0; --i )
                {
                    Element childElement = this[ i ].FindElementAtPoint( pointInCurrentSpace );
                    if( null != childElement )
                    {
                        return childElement;
                    }
                }

                // The element itself is tested only after all its children have missed. An
                // invisible element hides its whole subtree from hit testing, because the check
                // above skips the children too.
                if( !this.IsTransient && this.ContainsPoint( pointInCurrentSpace ) )
                {
                    return this;
                }
            }

            return null;
        }

        /// <summary>
        ///
        /// </summary>
        public virtual void Update( float timeDelta )
        {
        }

        /// <summary>
        ///
        /// </summary>
        public virtual void DrawContent( Canvas2D canvas )
        {
            // The push here and the pop below bracket this element's transform, so sibling
            // subtrees do not inherit it.
            canvas.PushTransform();
            // The local transform is combined with the one already on the canvas, so children
            // drawn inside also pick up every ancestor's transform.
            canvas.ApplyTransformBefore( ref this._transform );

            // The element draws itself first and then its children, so children appear over their
            // parent.
            this.Draw( canvas );
            this.DrawChildren( canvas );

            canvas.PopTransform();
        }

        protected virtual void Draw( Canvas2D canvas )
        {
        }

        protected virtual void DrawChildren( Canvas2D canvas )
        {
            // DrawContent does not check visibility itself; this check does, so an invisible child
            // skips its whole subtree.
            foreach( Element childElement in this.Children )
            {
                if( childElement.IsVisible )
                {
                    childElement.DrawContent( canvas );
                }
            }
        }

        #endregion
    
        #region # Events

        /// <summary>
        ///
        /// </summary>
        protected internal virtual void ProcessMouseMove( MouseEventInfo eventInfo )
        {
            // Raises OnMouseMove only; no state changes.
            if( null != this.OnMouseMove )
            {
                this.OnMouseMove( this, eventInfo );
            }
        }
        
        /// <summary>
        ///
        /// </summary>
        protected internal virtual void ProcessMouseOver( MouseEventInfo eventInfo )
        {
            // The event is raised before IsHovered is set, so an OnMouseOver handler still sees
            // IsHovered as false.
            if( null != this.OnMouseOver )
            {
                this.OnMouseOver( this, eventInfo );
            }

            // Calls Style.Discard through the setter, so the Hovered state can take effect.
            this.IsHovered = true;
        }

        /// <summary>
        ///
        /// </summary>
        protected internal virtual void ProcessMouseOut( MouseEventInfo eventInfo )
        {
            if( null != this.OnMouseOut )
            {
                this.OnMouseOut( this, eventInfo );
            }

            this.IsHovered = false;
        }

        /// <summary>
        ///
        /// </summary>
        protected internal virtual void ProcessMouseDown( MouseEventInfo eventInfo )
        {
            if( null != this.OnMouseDown )
            {
                this.OnMouseDown( this, eventInfo );
            }

            // Only the left button sets the pressed state; other buttons still raise OnMouseDown.
            if( MouseButton.Left == eventInfo.Button )
            {
                this.IsPressed = true;
            }
        }

        /// <summary>
        ///
        /// </summary>
        protected internal virtual void ProcessMouseUp( MouseEventInfo eventInfo )
        {
            if( null != this.OnMouseUp )
            {
                this.OnMouseUp( this, eventInfo );
            }

            // Only a left-button release clears the pressed state set in ProcessMouseDown.
            if( MouseButton.Left == eventInfo.Button )
            {
                this.IsPressed = false;
            }
        }

        /// <summary>
        ///
        /// </summary>
        protected internal virtual void ProcessClick( MouseEventInfo eventInfo )
        {
            // Raises OnClick only; IsPressed is handled in ProcessMouseDown and ProcessMouseUp.
            if( null != this.OnClick )
            {
                this.OnClick( this, eventInfo );
            }
        }

        /// <summary>
        ///
        /// </summary>
        protected internal virtual void ProcessDoubleClick( MouseEventInfo eventInfo )
        {
            if( null != this.OnDoubleClick )
            {
                this.OnDoubleClick( this, eventInfo );
            }
        }
    
        /// <summary>
        ///
        /// </summary>
        protected internal virtual void ProcessKeyDown( KeyboardEventInfo eventInfo )
        {
            // Keyboard methods raise their event only and change no flags.
            if( null != this.OnKeyDown )
            {
                this.OnKeyDown( this, eventInfo );
            }
        }
    
        /// <summary>
        ///
        /// </summary>
        protected internal virtual void ProcessKeyUp( KeyboardEventInfo eventInfo )
        {
            if( null != this.OnKeyUp )
            {
                this.OnKeyUp( this, eventInfo );
            }
        }

        /// <summary>
        ///
        /// </summary>
        protected internal virtual void ProcessChar( KeyboardEventInfo eventInfo )
        {
            if( null != this.OnChar )
            {
                this.OnChar( this, eventInfo );
            }
        }
    
        /// <summary>
        ///
        /// </summary>
        protected internal virtual void ProcessGainFocus()
        {
            // Focus is set before OnFocus is raised, so the handler already sees IsFocused as
            // true, unlike the mouse-over order.
            this.IsFocused       = true;

            if( null != this.OnFocus )
            {
                this.OnFocus( this );
            }
        }
    
        /// <summary>
        ///
        /// </summary>
        protected internal virtual void ProcessLooseFocus()
        {
            // Focus is cleared before OnBlur is raised, so the handler sees IsFocused as false.
            this.IsFocused       = false;

            if( null != this.OnBlur )
            {
                this.OnBlur( this );
            }
        }

        #endregion

        #region # Event Listeners.

        /// <summary>
        ///
        /// </summary>
        public event MouseGraphEventHandler OnMouseOver;

        /// <summary>
        ///
        /// </summary>
        public event MouseGraphEventHandler OnMouseOut;

        /// <summary>
        ///
        /// </summary>
        public event MouseGraphEventHandler OnMouseMove;

        /// <summary>
        ///
        /// </summary>
        public event MouseGraphEventHandler OnMouseDown;

        /// <summary>
        ///
        /// </summary>
        public event MouseGraphEventHandler OnMouseUp;

        /// <summary>
        ///
        /// </summary>
        public event MouseGraphEventHandler OnClick;

        /// <summary>
        ///
        /// </summary>
        public event MouseGraphEventHandler OnDoubleClick;

        /// <summary>
        ///
        /// </summary>
        public event KeyboardGraphEventHandler OnKeyDown;

        /// <summary>
        ///
        /// </summary>
        public event KeyboardGraphEventHandler OnKeyUp;

        /// <summary>
        ///
        /// </summary>
        public event KeyboardGraphEventHandler OnChar;

        /// <summary>
        ///
        /// </summary>
        public event GraphEventHandler OnFocus;

        /// <summary>
        ///
        /// </summary>
        public event GraphEventHandler OnBlur;

        #endregion

        /// <summary>
        ///
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format(
                                    "{{{0}, Location='{1}, {2}', ChildrenCount={3}, ClassName='{4}', Id='{5}'}}",
                                    this.GetType().FullName,
                                    this.LocationX,
                                    this.LocationY,
                                    this.ChildrenCount,
                                    this.Class ?? "<none>",
                                    this.Id ?? "<none>"
                                );
        }
    }
}
