/*
 * Checks the card board's rules on level 2's board, which opens because level 1 is saved, and
 * checks the points a watched story adds. Play.Reveal clicks each of the 30 cards once in order.
 * That counts as 15 tries and already matches any pair whose cards sit at consecutive odd and even
 * numbers. The tests keep only the other pairs, listed by face in order of first appearance. Move
 * counts are checked against the base of 15 tries from the reveal.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The card board's rules and the story's watched points, in the example's scene.
    /// </summary>
    public class BoardTests
    {
        [Fact]
        public void CardsTurnInTriesAndMatchingPairsStayUp()
        {
            using (Play play = new Play(level: 1))
            {
                int firstMoves = 0;
                // The handler counts first-move events. The reveal's many clicks must raise the
                // event only once.
                play.Commands.Game.GetComponent<BibleMemory>().OnFirstMovement += () => firstMoves++;
                play.Do("click 2");
                List<List<int>> pairs = play.Reveal().Where(pair => !Play.Matched(pair)).ToList();
                Assert.Equal(1, firstMoves);
                Assert.Equal(15, play.Puzzle.moves);

                // c and d are first cards of two different unmatched pairs, so turning them
                // together is a failed try.
                int c = pairs[1][0], d = pairs[2][0];
                play.Do("click Card" + c, "click Card" + d);
                Assert.Equal(16, play.Puzzle.moves);
                Assert.NotEqual("back", play.Face(d));
                // A third click turns the failed pair back face down.
                play.Do("click Card" + pairs[0][0]);
                Assert.Equal("back", play.Face(c));
                Assert.Equal("back", play.Face(d));
                // Completing pairs[0] counts as try 17. The click on c that follows starts a new
                // try and leaves the count at 17.
                play.Do("click Card" + pairs[0][1], "click Card" + c);
                Assert.Equal(17, play.Puzzle.moves);
                Assert.Equal(play.Face(pairs[0][0]), play.Face(pairs[0][1]));
                Assert.NotEqual("back", play.Face(pairs[0][0]));
                Assert.True(play.Puzzle.HasSomeSolved());
            }
        }

        [Fact]
        public void APausedBoardTurnsNothingAndCleanTurnedTurnsDown()
        {
            using (Play play = new Play(level: 1))
            {
                play.Do("click 2", "click Card1");
                Assert.NotEqual("back", play.Face(1));
                // While the board is paused, a click turns no card.
                play.Puzzle.Pause();
                play.Do("click Card2");
                Assert.Equal("back", play.Face(2));
                play.Puzzle.UnPause();
                // CleanTurned turns the lone face-up card back down and counts no try.
                play.Puzzle.CleanTurned();
                Assert.Equal("back", play.Face(1));
                Assert.Equal(0, play.Puzzle.moves);
            }
        }

        [Fact]
        public void TheLastPairSolvesTheBoardAndRestartClearsIt()
        {
            using (Play play = new Play(level: 1))
            {
                int? moves = null;
                play.Commands.Game.GetComponent<BibleMemory>().OnLevelSolved += solved => moves = solved.Moves;
                play.Do("click 2");
                List<List<int>> pairs = play.Reveal().Where(pair => !Play.Matched(pair)).ToList();
                // Every unmatched pair but the first is matched here, so the board is still
                // unsolved before the last one.
                foreach (List<int> pair in pairs.Skip(1))
                {
                    play.Do("click Card" + pair[0], "click Card" + pair[1]);
                }
                Assert.False(play.Puzzle.solved);
                play.Do("click Card" + pairs[0][0], "click Card" + pairs[0][1]);
                // Each remaining pair costs one try on top of the reveal's 15; for example, 12
                // pairs left give 27 moves.
                Assert.Equal(15 + pairs.Count, moves);

                // Solving empties the board and resets moves, time and the solved flag.
                Assert.Equal(0, play.Puzzle.transform.childCount);
                Assert.Equal(0, play.Puzzle.moves);
                Assert.Equal(0, play.Puzzle.time);
                Assert.False(play.Puzzle.solved);
            }
        }

        [Fact]
        public void AWatchedStoryScalesItsPointsByTimeUpToItsCap()
        {
            using (Play play = new Play())
            {
                // A watch after 25 s gives 28 points. A second watch after 30 s leaves the total
                // at 10, so the new watch's points take the place of the first watch's instead of
                // adding to them.
                Assert.Contains("Menu/Points: 28", play.Do("click 1", "wait 25", "click FrameNext", "click FrameNext", "click FrameNext", "show"));
                Assert.Contains("Menu/Points: 10", play.Do("click MenuButton", "click 1", "wait 30", "click FrameNext", "click FrameNext", "click FrameNext", "show"));
            }
        }
    }
}
