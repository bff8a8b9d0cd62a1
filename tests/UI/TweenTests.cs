/*
 * Tests that UI tweens, built through Make and advanced in fixed 0.1 s frames by Run, move scale,
 * position, rotation and alpha over time, honour delay, replay, reverse and ping-pong, and disable
 * themselves when finished.
 */
using UnityEngine;
using Xunit;

namespace Tests.UI
{
    /// <summary>
    /// Sharing the xUnit collection keeps these tests from running in parallel over the static
    /// Engine state, and Dispose resets it after each test.
    /// </summary>
    [Collection("Engine")]
    public class TweenTests : System.IDisposable
    {
        public void Dispose()
        {
            Engine.Reset();
        }

        static T Make<T>(System.Action<T> setup) where T : UITweener
        {
            // The object stays inactive while the component is added and set up, so Unity defers
            // Awake and OnEnable until the fields are filled.
            var go = new GameObject("tween");
            go.SetActive(false);
            T tween = go.AddComponent<T>();
            setup(tween);
            go.SetActive(true);
            return tween;
        }

        static void Run(float seconds)
        {
            // The 1e-4 margin keeps float drift in the summed step from adding a frame: 0.5 runs
            // exactly five frames.
            for (float t = 0; t < seconds - 1e-4f; t += 0.1f)
            {
                Engine.Frame(0.1f);
            }
        }

        [Fact]
        public void ScaleReachesItsEndValueOverFramesAndStops()
        {
            TweenScale ts = Make<TweenScale>(t => { t.from = Vector3.one; t.to = new Vector3(2, 2, 2); t.duration = 1f; });
            Run(0.5f);
            // Five 0.1 s frames of a 1 s tween give halfway: 1 + 0.5 × (2 − 1) = 1.5.
            Assert.Equal(1.5f, ts.transform.localScale.x, 3);
            Run(0.6f);
            Assert.Equal(new Vector3(2, 2, 2), ts.transform.localScale);
            Assert.False(ts.enabled);
        }

        [Fact]
        public void DelayHoldsTheStartAndReplayBeginsAgainFromTheStart()
        {
            TweenPosition tp = Make<TweenPosition>(t => { t.to = new Vector3(10, 0, 0); t.duration = 1f; t.delay = 0.5f; });
            Run(0.5f);
            // All five frames fall inside the 0.5 s delay.
            Assert.Equal(0f, tp.transform.localPosition.x, 3);
            Run(0.5f);
            Assert.Equal(5f, tp.transform.localPosition.x, 3);

            tp.RePlay(true);
            Assert.Equal(Vector3.zero, tp.transform.localPosition);
            Assert.True(tp.enabled);
            Run(1.5f);
            Assert.Equal(10f, tp.transform.localPosition.x, 3);

            tp.PlayReverse();
            Run(1.1f);
            Assert.Equal(Vector3.zero, tp.transform.localPosition);
            Assert.False(tp.enabled);
        }

        [Fact]
        public void PingPongTurnsBackAtTheEndAndKeepsRunning()
        {
            TweenRotation tr = Make<TweenRotation>(t => { t.to = new Vector3(0, 0, 90); t.duration = 1f; t.style = UITweener.Style.PingPong; });
            Run(1.5f);
            // At 1.5 s the tween has reached 90 and come halfway back to 45.
            Assert.Equal(45f, tr.transform.localEulerAngles.z, 2);
            Assert.True(tr.enabled);
            Run(0.5f);
            Assert.Equal(0f, tr.transform.localEulerAngles.z, 2);
        }

        [Fact]
        public void AlphaGoesToTheCanvasGroupElseToTheGraphic()
        {
            TweenAlpha onText = Make<TweenAlpha>(t => { t.from = 1f; t.to = 0f; t.duration = 0.2f; t.gameObject.AddComponent<UnityEngine.UI.Text>(); });
            TweenAlpha onGroup = Make<TweenAlpha>(t => { t.from = 1f; t.to = 0f; t.duration = 0.2f; t.gameObject.AddComponent<UnityEngine.UI.Text>(); t.gameObject.AddComponent<CanvasGroup>(); });
            Run(0.3f);
            Assert.Equal(0f, onText.GetComponent<UnityEngine.UI.Text>().color.a);
            Assert.Equal(0f, onGroup.GetComponent<CanvasGroup>().alpha);
            // A CanvasGroup takes the alpha in place of the Text, whose colour stays at 1.
            Assert.Equal(1f, onGroup.GetComponent<UnityEngine.UI.Text>().color.a);
        }
    }
}
