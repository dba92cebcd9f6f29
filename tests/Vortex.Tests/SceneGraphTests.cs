using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Vortex.Drawing;
using Vortex.Drawing.Performance;
using Vortex.Input;
using Vortex.SceneGraph;
using Vortex.SceneGraph.CSS;
using Vortex.SceneGraph.Gui;
using Xunit;

namespace Vortex.Tests
{
	public class FormScene : Scene
	{
		public int OkClicks;

		[ElementRef("ok")]
		public Button OkButton;

		[ResourceRef("tile")]
		public Sprite Tile;

		// Bound by its layout id.
		public Checkbox agree;

		private void OnOkClick(Element sender, MouseEventInfo eventInfo)
		{
			OkClicks++;
		}
	}

	public class BrokenScene : Scene
	{
	}

	/// <summary>
	/// A window with its device, real mouse and keyboard listeners and a screen manager over them.
	/// </summary>
	public sealed class SceneWindow : IDisposable
	{
		public readonly TestWindow Window = new TestWindow(240, 160);
		public readonly MouseListener Mouse;
		public readonly KeyboardListener Keyboard = new KeyboardListener();
		public readonly ScreenManager Screens;

		public SceneWindow()
		{
			Window.Form.Location = Point.Empty;
			Mouse = new MouseListener(Window.Form.Handle);
			System.Windows.Forms.Application.AddMessageFilter(Mouse);
			System.Windows.Forms.Application.AddMessageFilter(Keyboard);
			Screens = new ScreenManager(Window.Device.Context, Mouse, Keyboard);
			XInput.Pump();
		}

		public void Click(int x, int y)
		{
			XInput.Move(Window.Form, x, y);
			XInput.Button(1, true);
			XInput.Button(1, false);
		}

		public void Type(params string[] keysyms)
		{
			foreach (string keysym in keysyms)
			{
				XInput.Key(keysym, true);
				XInput.Key(keysym, false);
			}
		}

		public void Dispose()
		{
			System.Windows.Forms.Application.RemoveMessageFilter(Mouse);
			System.Windows.Forms.Application.RemoveMessageFilter(Keyboard);
			Screens.Dispose();
			Window.Dispose();
		}
	}

	public class SceneGraphTests
	{
		private static ColorU Gray(byte value)
		{
			return new ColorU(value, value, value);
		}

		[Fact]
		public void LayoutBuildsTheElementTreeWithStylesEventsAndReferences()
		{
			using (var window = new SceneWindow())
			{
				var scene = new FormScene();
				Element ok = scene.FindElementById("ok");
				Assert.Equal(6, scene.FindElementById("panel").ChildrenCount);
				Assert.Same(ok, scene.OkButton);
				Assert.Same(scene.FindElementById("agree"), scene.agree);
				Assert.Equal(new Vector2(8, 4), scene.Tile.Size);
				Assert.Equal("OK", ((Button)ok).Text);
				Assert.Equal(50, ((ProgressBar)scene.FindElementById("progress")).Value);

				// '*', then type, then id; a class; Type.class; an important value over an id's.
				Assert.Equal(Gray(10), scene.FindElementById("title").Style.Get<ColorU>(Styles.TextColor));
				Assert.Equal(Gray(30), ok.Style.Get<ColorU>(Styles.TextColor));
				Assert.Equal(0.5f, ok.Style.Get<float>(Styles.BackgroundOpacity));
				Assert.Same(scene.Tile, ok.Style.Get<Sprite>(Styles.Background));
				Assert.Equal(new Rect(1, 2, 3, 4).RightBottom, ok.Style.Get<Rect>(Styles.TextPadding).RightBottom);
				Assert.Equal(Gray(40), scene.FindElementById("cancel").Style.Get<ColorU>(Styles.TextColor));
				Assert.Equal(12f, scene.FindElementById("title").Style.Get<SpriteFont>(Styles.TextFont).LineHeight);
				Assert.Equal(Gray(1), ok.Style.Get<ColorU>(Styles.BackgroundColor));

				// A new style class takes over another's states whole, and merges in only the states it has.
				var copy = new StyleClass(scene.StyleSheet, "copy");
				copy.Inherit(scene.StyleSheet["Button"]);
				Assert.Equal(Gray(2), copy[StyleState.Hovered][Styles.BackgroundColor].Value);
				Assert.Null(copy[StyleState.Pressed]);
				copy.Merge(scene.StyleSheet["#ok"]);
				Assert.Equal(Gray(30), copy[StyleState.Undefined][Styles.TextColor].Value);

				// An exact type match leaves out subclasses: buttons, check boxes and inputs are labels too.
				Assert.Same(scene.FindElementById("title"), Assert.Single(scene.FindElements<Label>()));
				Assert.Equal(5, scene.FindElements<Label>(false, true).Count);

				Assert.Throws<SceneLayoutXmlException>(() => new BrokenScene());
				Assert.Throws<StyleSheetException>(() => scene.StyleSheet.ParseCSS("Button:shaking { text-color: Red; }"));
				Assert.Throws<StyleSheetException>(() => scene.StyleSheet.ParseCSS("Button { no-such-property: 1; }"));
			}
		}

		[Fact]
		public void InputIsRoutedToHoveredCapturedAndFocusedElements()
		{
			using (var window = new SceneWindow())
			{
				var scene = new FormScene();
				window.Screens.SetScene(scene);
				Element ok = scene.OkButton;

				XInput.Move(window.Window.Form, 50, 45);
				Assert.True(ok.IsHovered);
				Assert.Equal(Gray(2), ok.Style.Get<ColorU>(Styles.BackgroundColor));

				// A press and release over the same element clicks it; one that ends elsewhere does not.
				window.Click(50, 45);
				Assert.Equal(1, scene.OkClicks);
				XInput.Button(1, true);
				Assert.True(ok.IsPressed);
				XInput.Move(window.Window.Form, 150, 45);
				XInput.Button(1, false);
				Assert.Equal(1, scene.OkClicks);
				Assert.False(ok.IsHovered);

				window.Click(50, 70);
				Assert.True(scene.agree.IsChecked);
				window.Click(50, 70);
				Assert.False(scene.agree.IsChecked);

				// Keys go to the focused text input.
				var name = (TextInput)scene.FindElementById("name");
				window.Click(50, 95);
				Assert.True(name.IsFocused);
				window.Type("a", "b", "c", "Left", "BackSpace");
				Assert.Equal("ac", name.Text);
				window.Type("Home", "Delete", "End", "d", "Left", "e", "Right", "f");
				Assert.Equal("cedf", name.Text);
				Assert.Equal(4, name.CursorPosition);
				// A click right of the text puts the caret after its last letter.
				window.Type("Home");
				window.Click(150, 95);
				Assert.Equal(4, name.CursorPosition);

				window.Click(50, 45);
				Assert.False(name.IsFocused);
				window.Type("x");
				Assert.Equal("cedf", name.Text);

				// A click bubbles on to the parent when its element lets it, and a double click reaches the element.
				Element cancel = scene.FindElementById("cancel");
				int panelClicks = 0, doubleClicks = 0;
				scene.FindElementById("panel").OnClick += (sender, info) => panelClicks++;
				cancel.OnDoubleClick += (sender, info) => doubleClicks++;
				cancel.IsEventBubblingEnabled = true;
				window.Click(150, 45);
				Assert.Equal(1, panelClicks);
				XInput.Button(1, true);
				XInput.Button(1, false);
				Assert.Equal(1, doubleClicks);
			}
		}

		[Fact]
		public void ScreenManagerSwitchesScenesWithOverlaysModalsAndEffects()
		{
			using (var window = new SceneWindow())
			{
				ScreenManager screens = window.Screens;
				var first = new FormScene();
				var second = new FormScene();
				screens.SetScene(first);
				screens.PushScene(second, SceneSwitchEffects.SlideLeft, 0.2f);
				Assert.Equal(2, screens.SceneStackSize);
				Assert.Same(second, screens.CurrentScene);

				// A text element without a font is measured and drawn in the default font.
				var caption = new TextElement { Text = "Hi", Font = null };
				second.AddChild(caption);
				var overlay = new OverlayScene();
				var modal = new OverlayScene();
				screens.AddOverlayScene(overlay);
				Assert.Equal(new Element[] { overlay, second }, screens.GetInputTargetElements().ToArray());
				screens.AddModalScene(modal);
				Assert.Equal(new Element[] { modal }, screens.GetInputTargetElements().ToArray());
				Assert.Equal(new Element[] { second, overlay, modal }, screens.GetVisibleElements().ToArray());

				// While the slide plays, both scenes are drawn as sprites; once it ends, one copy.
				screens.Update(0.1f);
				window.Window.Frame(canvas => screens.Draw(canvas));
				int verticesDuringEffect = window.Window[DeviceCounter.VerticesDrawn];
				screens.Update(0.15f);
				window.Window.Frame(canvas => screens.Draw(canvas));
				Assert.Equal(4, verticesDuringEffect - window.Window[DeviceCounter.VerticesDrawn]);
				Assert.Equal(Canvas2D.MeasureText(SpriteFont.Default, "Hi"), caption.ElementBounds.RightBottom);

				screens.RemoveModalScene(modal);
				screens.RemoveOverlayScene(overlay);
				screens.PopScene();
				Assert.Same(first, screens.CurrentScene);
				screens.PopScene();
				Assert.Null(screens.CurrentScene);
				Assert.Throws<SceneGraphException>(() => screens.PopScene());
				Assert.Throws<ArgumentException>(() => screens.SetScene(first, SceneSwitchEffects.SlideLeft, 0.01f));
			}
		}

		[Fact]
		public void FlowPanelArrangesItsWidgetsInRows()
		{
			using (var window = new SceneWindow())
			{
				var scene = new FormScene();
				var panel = (FlowPanel)scene.FindElementById("panel");
				Assert.Equal(new Vector2(0, 0), ((Widget)scene.FindElementById("title")).Bounds.LeftTop);
				Assert.Equal(new Vector2(0, 25), scene.OkButton.Bounds.LeftTop);
				Assert.Equal(new Vector2(95, 25), ((Widget)scene.FindElementById("cancel")).Bounds.LeftTop);
				Assert.Equal(new Vector2(0, 100), ((Widget)scene.FindElementById("progress")).Bounds.LeftTop);

				// A row wraps when the spacing before the next widget would overflow it: 90 + 25 + 90 > 200.
				panel.Spacing = new Vector2(25, 5);
				Assert.Equal(new Vector2(0, 50), ((Widget)scene.FindElementById("cancel")).Bounds.LeftTop);

				// Both horizontal bits centre each row, both vertical bits centre the rows: six rows of
				// 135 pixels in all leave 32.5 above them.
				panel.Layout = PanelLayout.Left | PanelLayout.Left_Center | PanelLayout.Top | PanelLayout.VCenter_Left;
				panel.MaxWidgetsPerRow = 1;
				panel.RearrangeWidgets();
				Assert.Equal(new Vector2(55, 57.5f), scene.OkButton.Bounds.LeftTop);
				Assert.Equal(new Vector2(55, 82.5f), ((Widget)scene.FindElementById("cancel")).Bounds.LeftTop);
			}
		}

		[Fact]
		public void RangeWidgetsKeepTheirValueInRangeAndReportChanges()
		{
			using (var window = new SceneWindow())
			{
				var bar = (ProgressBar)new FormScene().FindElementById("progress");
				var changes = new List<int>();
				bar.OnChange += sender => changes.Add(((RangeWidget)sender).Value);

				Assert.Equal(0.25f, bar.ValueRatio);
				bar.Value = 500;
				bar.Value = 200;
				bar.MaxValue = 100;
				bar.MinValue = 150;
				Assert.Equal(new[] { 200, 100, 150 }, changes);
				Assert.Equal(0f, bar.ValueRatio);
				Assert.Equal(Orientation.Horizontal, bar.Orientation);
			}
		}
	}
}
