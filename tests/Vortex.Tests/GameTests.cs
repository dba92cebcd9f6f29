/*
 * Runs a small Game subclass to completion and checks what it recorded: how many frames it
 * rendered, the time deltas passed to Update, how many close requests it got, and the vertex
 * counter read on each update. Its Closing handler refuses the first request, so the loop has to
 * survive one Exit call before a second one stops it.
 */
using System.Collections.Generic;
using Vortex.Drawing;
using Vortex.Drawing.Performance;
using Xunit;

namespace Vortex.Tests
{
	public class GameTests
	{
		private class CountingGame : Game
		{
			/// <summary>
			/// Holds every timeDelta passed to Update, in call order.
			/// </summary>
			public readonly List<float> Deltas = new List<float>();
			public readonly List<int> VerticesOfLastFrame = new List<int>();
			public int Frames;
			public int ClosingRequests;

			public CountingGame()
			{
				// The first request to close is refused.
				Closing += (ref bool cancel) => cancel = ++ClosingRequests == 1;
			}

			protected override void Update(float timeDelta)
			{
				Deltas.Add(timeDelta);
				// The counter is read only once a frame has been rendered, so it reflects the
				// previous frame's single rectangle.
				if (Frames > 0) VerticesOfLastFrame.Add(Device.PerfMonitor[DeviceCounter.VerticesDrawn]);
				// Exit at frame 3 is cancelled by the Closing handler, and the one at frame 6 ends
				// the loop.
				if (Frames == 3 || Frames == 6) Exit();
			}

			protected override void Render(Canvas2D canvas)
			{
				Frames++;
				canvas.Clear(ColorU.Black);
				canvas.DrawFilledRect(0, 0, 10, 10, ColorU.White);
			}
		}

		[Fact]
		public void GameLoopUpdatesAndRendersUntilItsWindowCloses()
		{
			var game = new CountingGame();
			game.Run();

			// The first close was cancelled at frame 3, the second ended the loop at frame 6.
			Assert.Equal(2, game.ClosingRequests);
			Assert.Equal(6, game.Frames);
			// The asserts require seven Update calls against six Render calls, so there is one
			// more update than render.
			Assert.Equal(7, game.Deltas.Count);
			Assert.All(game.Deltas, delta => Assert.InRange(delta, 0f, 1f));
			Assert.Contains(game.Deltas, delta => delta > 0);
			// Each reading must be 4, which is the count the assert expects for one filled
			// rectangle.
			Assert.All(game.VerticesOfLastFrame, vertices => Assert.Equal(4, vertices));
		}
	}
}
