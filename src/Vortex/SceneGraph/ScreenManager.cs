using System;
using System.Collections.Generic;

using Vortex.Drawing;
using Vortex.Input;

namespace Vortex.SceneGraph
{
    /// <summary>
    /// Screen manager. Central class for Vortex.SceneGraph module.
    /// </summary>
    /// <remarks>
    /// Provides following functionality:
    /// - Tracking and switching scenes
    /// - Managing of overlay scenes and modal scenes
    /// - Managing of transition effects
    /// - Routing mouse and keyboard input events
    /// - Updating and drawing
    /// </remarks>
    public sealed class ScreenManager: IDisposable
    {
        /// <summary>
        /// Runs once before any ScreenManager is built, so the style keys used when drawing are
        /// registered before the first scene draws.
        /// </summary>
        static ScreenManager()
        {
            Styles.Configure();
        }

        /// <summary>
        /// Both render targets share the screen target's depth buffer; one holds the frame being
        /// composed, the other keeps the previous frame for a switch effect.
        /// </summary>
        public ScreenManager(IDrawingTarget screenTarget, IMouse mouse, IKeyboard keyboard)
        {
            _screenTarget   = screenTarget;
            _mouse          = mouse;
            _keyboard       = keyboard;
            _inputDispatcher = new InputManager(this);

            _primaryTarget  = new AutoTargetTexture(screenTarget, DrawingTargetZUsage.Shared);
            _backupTarget   = new AutoTargetTexture(screenTarget, DrawingTargetZUsage.Shared);
        }

        /// <summary>
        /// The two render targets and any running switch effect player are released here; the
        /// scenes themselves are left as they are.
        /// </summary>
        public void Dispose()
        {
            if ( null != _switchEffectPlayer ) _switchEffectPlayer.Dispose();
            _primaryTarget.Dispose();
            _backupTarget.Dispose();
        }

        /// <summary>
        /// Gets mouse instance used by the manager.
        /// </summary>
        /// <value>The mouse.</value>
        public IMouse       Mouse   { get { return _mouse;    } }

        /// <summary>
        /// Gets keyboard instance used by the manager.
        /// </summary>
        /// <value>The keyboard.</value>
        public IKeyboard    Keyboard { get { return _keyboard; } }
        
        /// <summary>
        /// Gets the visible elements: current scene, overlay scenes and modal scenes.
        /// </summary>
        /// <returns>The visible elements in drawing order.</returns>
        public IEnumerable<Element> GetVisibleElements() 
        {
            var currentScene    = CurrentScene;
            if ( null != currentScene )
            {
                yield return currentScene;
            }

            for ( int i=0; i<_sceneList.Count; i++ )
            {
                yield return _sceneList[i];
            }

            for ( int i=0; i<_modalSceneList.Count; i++ )
            {
                yield return _modalSceneList[i];
            }
        }

        /// <summary>
        /// Gets the input target.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Element> GetInputTargetElements()
        {
            if ( _modalSceneList.Count > 0 )
            {
                yield return _modalSceneList[_modalSceneList.Count-1];
            }
            else
            {
                // Overlays are walked from last added to first, the reverse of drawing order.
                for ( int i=_sceneList.Count-1;i>=0; --i )
                {
                    yield return _sceneList[i];
                }
                var currentScene = CurrentScene;
                if ( null != currentScene )
                {
                    yield return currentScene;
                }
            }
        }

        /// <summary>
        /// Gets or sets current scene.
        /// </summary>
        /// <value>The current scene.</value>
        public Scene CurrentScene 
        { 
            get
            {
                if ( _sceneStack.Count > 0 )
                {
                    return _sceneStack.Peek();
                }
                return null;
            }
            set
            {
                SetScene( value );
            }
        }

        /// <summary>
        /// Gets a number of scenes in the scene stack, that have not been switched.
        /// </summary>
        /// <value>Size of the scene stack.</value>
        public int  SceneStackSize  { get { return _sceneStack.Count; } }

        /// <summary>
        /// Sets the scene.
        /// </summary>
        /// <param name="scene">The scene.</param>
        public void SetScene(Scene scene)
        {
            SetScene( scene, null, 0f );
        }

        /// <summary>
        /// Sets the scene.
        /// </summary>
        /// <param name="scene">The scene.</param>
        /// <param name="switchEffect">The switch effect.</param>
        /// <param name="timeToSwitch">The time to switch.</param>
        public void SetScene(Scene scene, Effects.ISceneSwitchEffect switchEffect, float timeToSwitch)
        {
            // Throws before any effect starts or the stack changes, so a null scene leaves the
            // manager as it was.
            if ( null == scene ) throw new ArgumentNullException( @"scene" );

            // The effect starts before the scene changes so that the swapped-out target still
            // holds the last frame of the old scene.
            if ( null != switchEffect )
            {
                StartEffect( switchEffect, timeToSwitch );
            }

            // The old top is removed, not kept, so SceneStackSize stays the same after a set on a
            // non-empty stack.
            if ( _sceneStack.Count > 0 )
            {
                _sceneStack.Pop().Deactivate();
            }
            _sceneStack.Push( scene );
            if ( null != scene )
            {
                scene.Activate();
            }
        }

        /// <summary>
        /// Pushes the scene.
        /// </summary>
        /// <param name="scene">The scene.</param>
        public void PushScene(Scene scene)
        {
            PushScene( scene, null, 0f );
        }

        /// <summary>
        /// Pushes the scene.
        /// </summary>
        /// <param name="scene">The scene.</param>
        /// <param name="switchEffect">The switch effect.</param>
        /// <param name="timeToSwitch">The time to switch.</param>
        public void PushScene(Scene scene, Effects.ISceneSwitchEffect switchEffect, float timeToSwitch)
        {
            if ( null == scene ) throw new ArgumentNullException( @"scene" );

            if ( null != switchEffect )
            {
                StartEffect( switchEffect, timeToSwitch );
            }

            // Unlike SetScene, the previous top stays on the stack, deactivated, and is activated
            // again when this scene is popped.
            if ( _sceneStack.Count > 0 )
            {
                _sceneStack.Peek().Deactivate();
            }
            _sceneStack.Push( scene );
            scene.Activate();
        }

        /// <summary>
        /// Pops the scene.
        /// </summary>
        public void PopScene()
        {
            PopScene( null, 0f );
        }

        /// <summary>
        /// Pops the scene.
        /// </summary>
        /// <param name="switchEffect">The switch effect.</param>
        /// <param name="timeToSwitch">The time to switch.</param>
        public void PopScene(Effects.ISceneSwitchEffect switchEffect, float timeToSwitch)
        {
            // The popped scene is deactivated before the effect starts and before the scene below
            // is activated.
            if ( _sceneStack.Count > 0 )
            {
                _sceneStack.Pop().Deactivate();

                if ( null != switchEffect )
                {
                    StartEffect( switchEffect, timeToSwitch );
                }

                // Popping the last scene is allowed and leaves no current scene; DrawContent then
                // clears to black.
                if ( _sceneStack.Count > 0 )
                {
                    _sceneStack.Peek().Activate();
                }
            }
            else
            {
                throw new SceneGraphException( "Unable to pop scene. Scene stack is empty." );
            }
        }

        private void StartEffect(Effects.ISceneSwitchEffect switchEffect, float timeToSwitch)
        {
            if ( null == switchEffect ) throw new ArgumentNullException( @"switchEffect" );
            // Durations under 0.05 seconds are rejected; a zero duration is not a way to switch
            // with no effect.
            if ( timeToSwitch < 0.05f ) throw new ArgumentException( @"Scene switch effect should be at least 50 ms length", "timeToSwitch" );

            // Swapping makes the backup target hold the frame drawn before the switch, while new
            // content goes into the fresh primary target. Starting a second effect mid-switch
            // disposes the running player, replaces it and swaps again.
            if ( null != _switchEffectPlayer ) _switchEffectPlayer.Dispose();
            var swap       = _primaryTarget;
            _primaryTarget = _backupTarget;
            _backupTarget  = swap;

            _switchEffectPlayer = new Vortex.SceneGraph.Effects.SceneSwitchEffectPlayer( 
                switchEffect, 
                timeToSwitch,
                _primaryTarget,
                _backupTarget );
        }

        /// <summary>
        /// Gets the overlay scenes.
        /// </summary>
        /// <value>The overlay scenes.</value>
        public IEnumerable<OverlayScene> OverlayScenes
        {
            get
            {
                return _sceneList;
            }
        }

        /// <summary>
        /// Gets the modal scenes.
        /// </summary>
        /// <value>The modal scenes.</value>
        public IEnumerable<OverlayScene> ModalScenes
        {
            get
            {
                return _modalSceneList;
            }
        }

        /// <summary>
        /// Removes all scenes.
        /// </summary>
        public void RemoveAllOverlayScenes()
        {
            // Copied to arrays because RemoveOverlayScene and RemoveModalScene change the lists
            // being walked.
            foreach ( var scene in _sceneList.ToArray() )
            {
                RemoveOverlayScene( scene );
            }
            foreach ( var scene in _modalSceneList.ToArray() )
            {
                RemoveModalScene( scene );
            }
        }

        /// <summary>
        /// Adds the overlay scene.
        /// </summary>
        /// <param name="scene">The scene.</param>
        public void AddOverlayScene( OverlayScene scene )
        {
            if ( null == scene ) throw new ArgumentNullException( "scene" );
            // Adding a scene already in the list moves it to the end, so it draws on top and gets
            // input first, without a second Activate.
            var wasInList = _sceneList.Remove( scene );
            _sceneList.Add( scene );
            if ( !wasInList )
            {
                scene.Activate();
            }
        }

        /// <summary>
        /// Removes the overlay scene.
        /// </summary>
        /// <param name="scene">The scene.</param>
        public void RemoveOverlayScene( OverlayScene scene )
        {
            if ( null == scene ) throw new ArgumentNullException( "scene" );
            // Deactivate is called only when the scene was in the list, so removing twice or
            // removing an unknown scene does nothing.
            if ( _sceneList.Remove( scene ) )
            {
                scene.Deactivate();
            }
        }

        /// <summary>
        /// Adds the modal scene.
        /// </summary>
        /// <param name="scene">The scene.</param>
        public void AddModalScene( OverlayScene scene )
        {
            if ( null == scene ) throw new ArgumentNullException( "scene" );
            // Same rule as overlays: re-adding moves the modal to the top without activating it
            // again.
            var wasInList = _modalSceneList.Remove( scene );
            _modalSceneList.Add( scene );
            if ( !wasInList )
            {
                scene.Activate();
            }
        }

        /// <summary>
        /// Removes the modal scene.
        /// </summary>
        /// <param name="scene">The scene.</param>
        public void RemoveModalScene( OverlayScene scene )
        {
            if ( null == scene ) throw new ArgumentNullException( "scene" );
            if ( _modalSceneList.Remove( scene ) )
            {
                scene.Deactivate();
            }
        }

        /// <summary>
        /// Updates the specified time delta.
        /// </summary>
        /// <param name="timeDelta">The time delta.</param>
        public void Update(float timeDelta)
        {
            // The snapshot is built from the elements visible at the start of the frame and
            // cleared afterwards, so changes made during the update take effect next frame.
            foreach ( var element in GetVisibleElements() )
            {
                _graphSnapshot.AddRoot( element );
            }
            _graphSnapshot.Update( timeDelta );
            _graphSnapshot.Clear();

            if ( null != _switchEffectPlayer )
            {
                // The player returns false once its time has run out; it is then disposed and
                // normal drawing resumes on the next Draw.
                if ( !_switchEffectPlayer.Update( timeDelta ) )
                {
                    _switchEffectPlayer.Dispose();
                    _switchEffectPlayer = null;
                }
            }
        }

        /// <summary>
        /// Draws the specified canvas.
        /// </summary>
        /// <param name="canvas">The canvas.</param>
        public void Draw(Canvas2D canvas)
        {
            // Content always goes to the primary target first; the screen canvas gets either the
            // effect's blend of both targets or a plain copy.
            DrawContent( _primaryTarget.Canvas );

            if ( null != _switchEffectPlayer )
            {
                _switchEffectPlayer.Draw( canvas );
            }
            else
            {
                canvas.DrawTexturedRect( 
                    canvas.Region, 
                    _primaryTarget, 
                    _primaryTarget.Region, 
                    ColorU.Blank );
            }
        }

        private void DrawContent( Canvas2D canvas )
        {
            var scene = CurrentScene;
            // Clears only when there is no current scene; otherwise the current scene is trusted
            // to cover the target, and overlays draw over it.
            if ( null == scene )
            {
                canvas.Clear( ColorU.Black );
            }

            foreach ( var element in GetVisibleElements() )
            {
                element.DrawContent( canvas );
            }
        }

        private Stack<Scene>        _sceneStack = new Stack<Scene>();
        private List<OverlayScene>  _sceneList  = new List<OverlayScene>();

        List<OverlayScene>          _modalSceneList = new List<OverlayScene>();

        IDrawingTarget              _screenTarget;
        IMouse                      _mouse;
        IKeyboard                   _keyboard;
        InputManager                _inputDispatcher;
        AutoTargetTexture           _primaryTarget;
        AutoTargetTexture           _backupTarget;

        Vortex.SceneGraph.Effects.SceneSwitchEffectPlayer _switchEffectPlayer;

        GraphSnapshot               _graphSnapshot = new GraphSnapshot();
    }
}
