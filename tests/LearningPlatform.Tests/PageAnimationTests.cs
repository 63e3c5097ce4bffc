/*
 * Tests WelveTro page animations under the engine. It covers tween components of each kind and
 * style, container animations (sequence, group, random play, timer), a click-driven spin, a
 * ButtonDisabler on a BookPage, and a sound animation played through the audio master.
 * Animation<T> builds each animation on a fresh UI object with a RectTransform and Image, then
 * sets its style and, where allowed, its length. Time moves on through AudioScene.Seconds or
 * engine frames, and expected values are worked out with Ease.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelveTro.Animation;
using WelveTro.Assets;
using WelveTro.Pages;
using WelveTro.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace LearningPlatform.Tests
{
    [Collection("Engine")]
    public class PageAnimationTests
    {
        public PageAnimationTests()
        {
            // Input state is reset before each test so that earlier pointer input cannot leak into
            // the click tests.
            InputScene.Reset();
        }

        static T Animation<T>(string name, float length, AnimationBase.TweenStyle style = AnimationBase.TweenStyle.Once) where T : AnimationBase
        {
            var animation = new GameObject(name, typeof(RectTransform), typeof(Image)).AddComponent<T>();
            animation.Style = style;
            // Some animations take their length from elsewhere. Particles, for example, report the
            // system's duration, so their length is not set here.
            if (animation.CanSetLength) animation.Length = length;
            return animation;
        }

        // The default animation curve, eased in and out.
        static float Ease(float t) { return t * t * (3f - 2f * t); }

        [Fact]
        public void EachKindOfAnimationTweensItsValueAndEachStyleEndsItsOwnWay()
        {
            var once = Animation<AnimationPosition>("Once", 1f);
            once.PositionTo = new Vector3(10f, 0f, 0f);
            int finished = 0;
            once.OnFinished.AddListener(() => finished++);
            var pingPong = Animation<AnimationRotation>("Ping Pong", 1f, AnimationBase.TweenStyle.PingPong);
            pingPong.RotateTo = new Vector3(0f, 0f, 90f);
            var loop = Animation<AnimationScale>("Loop", 1f, AnimationBase.TweenStyle.Loop);
            loop.ScaleFrom = Vector3.one;
            loop.ScaleTo = new Vector3(3f, 3f, 3f);
            var colour = Animation<AnimationColor>("Colour", 1f, AnimationBase.TweenStyle.PingPongRepeat);
            colour.ColorFrom = Color.black;
            colour.ColorTo = Color.white;
            var delayed = Animation<AnimationPosition>("Delayed", 1f);
            delayed.PositionTo = new Vector3(0f, 4f, 0f);
            delayed.Delay = 0.5f;
            foreach (AnimationBase a in new AnimationBase[] { once, pingPong, loop, colour, delayed }) a.Play();

            // At 0.5 s the eased position is Ease(0.5) = 0.5, giving x = 5 of 10. The loop scale
            // goes from 1 toward 3, giving 1 + 2 × 0.5 = 2. PingPong and the colour ping-pong
            // reach their far end at half their length.
            AudioScene.Seconds(0.5f);
            Near(5f, once.transform.localPosition.x, 0.01f); // halfway, eased in and out
            Near(90f, pingPong.transform.localEulerAngles.z, 0.01f); // turned round at half its length
            Near(2f, loop.transform.localScale.x, 0.01f);
            Near(1f, colour.GetComponent<Image>().color.r, 0.01f);
            Near(0f, delayed.transform.localPosition.y, 0.05f); // still waiting

            // At 1.1 s the delayed tween has run 0.6 s, giving y = 4 × Ease(0.6) ≈ 2.59.
            AudioScene.Seconds(0.6f); // 1.1 s
            Assert.Equal((false, 1), (once.IsPlaying, finished));
            Near(10f, once.transform.localPosition.x, 0.001f); // Once ends at its end
            Assert.False(pingPong.IsPlaying);
            Near(0f, pingPong.transform.localEulerAngles.z, 0.01f); // PingPong ends where it began
            Near(4f * Ease(0.6f), delayed.transform.localPosition.y, 0.2f); // 0.6 s into its tween (give or take a frame)

            // At 1.8 s the loop is 0.8 into its second cycle, giving 1 + 2 × Ease(0.8) ≈ 2.79. The
            // colour, returning over the second half of its cycle, is (0.8 − 0.5) / 0.5 = 0.6 of
            // the way back, giving t = 0.4.
            AudioScene.Seconds(0.7f); // 1.8 s
            Assert.True(loop.IsPlaying && colour.IsPlaying); // the repeating styles go on
            Near(1f + 2f * Ease(0.8f), loop.transform.localScale.x, 0.01f);
            Near(Ease(0.4f), colour.GetComponent<Image>().color.r, 0.01f); // on its way back

            // While paused the scale must not move. After resuming, 0.1 s more takes the cycle
            // from 0.8 to 0.9.
            loop.Pause();
            AudioScene.Seconds(0.5f);
            Near(1f + 2f * Ease(0.8f), loop.transform.localScale.x, 0.01f);
            loop.Play();
            AudioScene.Seconds(0.1f);
            Near(1f + 2f * Ease(0.9f), loop.transform.localScale.x, 0.01f);
            // Resets to the start value, ScaleFrom = 1, and does not hold the current one.
            loop.StopAndReset();
            Assert.False(loop.IsPlaying);
            Near(1f, loop.transform.localScale.x, 0.001f);

            var particles = Animation<AnimationParticles>("Sparkles", 0f);
            var system = particles.GetComponent<ParticleSystem>();
            Assert.False(system.isPlaying); // set to play on awake, stopped by the animation
            var main = system.main;
            main.duration = 1f;
            main.loop = false;
            // The length follows the particle system's duration set just above.
            Assert.Equal(1f, particles.Length);
            particles.Play();
            Assert.True(system.isPlaying);
            particles.Pause();
            Assert.True(system.isPaused);
            particles.Play();
            // The system does not loop and lasts 1 s, so by 1.1 s both the animation and the
            // system have stopped.
            AudioScene.Seconds(1.1f);
            Assert.False(particles.IsPlaying || system.isPlaying);
        }

        static void Near(float expected, float actual, float tolerance) { Assert.InRange(actual, expected - tolerance, expected + tolerance); }

        [Fact]
        public void SequencesGroupsRandomPlayAndTimersPlayTheirAnimationsInTurn()
        {
            var first = Animation<AnimationScale>("First", 0.3f);
            var second = Animation<AnimationScale>("Second", 0.3f);
            var sequence = new GameObject("Sequence").AddComponent<AnimationSequence>();
            sequence.Animations = new AnimationBase[] { first, second };
            // A sequence's length is the sum of its animations' lengths, 0.3 + 0.3.
            Assert.Equal(0.6f, sequence.Length, 3);
            sequence.Play();
            Assert.True(first.IsPlaying && !second.IsPlaying);
            // Waits at most 12 frames for the second animation to take over from the first.
            Assert.True(Engine.RunUntil(() => second.IsPlaying, 12));
            Assert.False(first.IsPlaying);
            Assert.True(Engine.RunUntil(() => !sequence.IsPlaying, 12));
            Assert.False(second.IsPlaying);

            var group = Animation<AnimationGroup>("Group", 0.5f);
            group.Children = new AnimationBase[] { first, second };
            group.Play();
            Assert.True(first.IsPlaying && second.IsPlaying);
            group.Pause();
            Assert.False(first.IsPlaying || second.IsPlaying);
            group.Play();
            group.Stop();
            Assert.False(first.IsPlaying || second.IsPlaying);

            // Random play with a fixed interval: after each, waits for it to finish, then the interval again.
            var played = new List<string>();
            var picks = new[] { Animation<AnimationTimer>("A", 0.2f), Animation<AnimationTimer>("B", 0.2f), Animation<AnimationTimer>("C", 0.2f) };
            foreach (AnimationTimer pick in picks) pick.OnFinished.AddListener(() => played.Add(pick.name));
            var random = Animation<AnimationRandomPlay>("Random", 100f, AnimationBase.TweenStyle.Loop);
            random.Animations = picks;
            // Both bounds are 0.5, so the gap between plays is fixed. Each cycle is 0.5 s of
            // waiting plus a 0.2 s timer.
            random.IntervalMinimum = random.IntervalMaximum = 0.5f;
            random.Method = AnimationRandomPlay.SelectionMethod.Sequence;
            random.Play();
            AudioScene.Seconds(2.4f); // plays at about 0.5, 1.2 and 1.9 seconds
            Assert.Equal(new[] { "A", "B", "C" }, played);
            random.Method = AnimationRandomPlay.SelectionMethod.Random;
            played.Clear();
            AudioScene.Seconds(7f);
            // About 7 / 0.7 = 10 plays fit in 7 s; the range allows for frame rounding.
            Assert.InRange(played.Count, 8, 11);
            Assert.DoesNotContain(played.Zip(played.Skip(1), (a, b) => a == b), same => same); // never the same twice in a row
            random.Method = AnimationRandomPlay.SelectionMethod.All;
            played.Clear();
            AudioScene.Seconds(1f);
            Assert.Equal(new[] { "A", "B", "C" }, played.Distinct().OrderBy(p => p));
            // All mode starts every pick at once, so each name appears the same number of times.
            Assert.True(played.Count(p => p == "A") == played.Count(p => p == "C")); // all together
            random.Stop();
            Assert.DoesNotContain(picks, p => p.IsPlaying);

            // A timer calls its event each time its length has passed, while it loops.
            var timer = Animation<AnimationTimer>("Timer", 0.5f, AnimationBase.TweenStyle.Loop);
            int ticks = 0;
            timer.OnFinished.AddListener(() => ticks++);
            timer.Play();
            // A 0.5 s looping timer fires at 0.5, 1.0 and 1.5 s, so three ticks are counted by 1.6
            // s.
            AudioScene.Seconds(1.6f);
            Assert.Equal(3, ticks);
        }

        [Fact]
        public void ClicksSpinAnObjectThatReturnsToItsAngleAndDisableAButtonWhileItsAnimationPlays()
        {
            GameObject wheel = InputScene.Box("Wheel", Vector3.zero, Vector3.one);
            var spin = wheel.AddComponent<AnimationRotateOnClick>();
            spin.Axis = AnimationRotateOnClick.RotationAxis.Z;
            // A press and release over the box at the origin counts as a click on the wheel.
            InputScene.Down(Vector3.zero);
            InputScene.Up(Vector3.zero);
            AudioScene.Seconds(0.25f);
            float turned = wheel.transform.localEulerAngles.z;
            Assert.InRange(turned, 10f, 90f);
            AudioScene.Seconds(0.25f);
            Assert.True(wheel.transform.localEulerAngles.z > turned);
            // Allows up to 400 frames for the spin to come back round; DeltaAngle treats 360 and 0
            // as the same angle.
            Assert.True(Engine.RunUntil(() => Mathf.Abs(Mathf.DeltaAngle(wheel.transform.localEulerAngles.z, 0f)) < 0.01f, 400)); // back round to its angle
            Engine.RunFrames(3);
            Assert.Equal(0f, Mathf.DeltaAngle(wheel.transform.localEulerAngles.z, 0f), 2);

            var page = new GameObject("Page", typeof(Canvas), typeof(GraphicRaycaster), typeof(BookPage)).GetComponent<BookPage>();
            var go = new GameObject("Button", typeof(Image), typeof(Button));
            go.transform.SetParent(page.transform, false);
            go.transform.localPosition = new Vector3(100f, 100f, 0f);
            var button = go.GetComponent<Button>();
            var grow = Animation<AnimationScale>("Grow", 0.5f);
            // Grow is linked as a persistent listener, the kind the Inspector saves. The click
            // counter is an ordinary runtime listener.
            button.onClick.AddPersistentListener(grow.Play);
            int clicks = 0;
            button.onClick.AddListener(() => clicks++);
            go.AddComponent<ButtonDisabler>();
            Engine.Frame();
            void Click() { UnityEngine.EventSystems.EventSystem.current.PointerDown(new Vector2(100f, 100f)); UnityEngine.EventSystems.EventSystem.current.PointerUp(new Vector2(100f, 100f)); }

            Click();
            Assert.True(grow.IsPlaying);
            Assert.False(button.interactable);
            // The button is not interactable while grow plays, so this click is not counted.
            Click();
            Assert.Equal(1, clicks);
            AudioScene.Seconds(0.6f);
            Assert.True(button.interactable); // for as long as the longest animation it plays
            Click();
            Assert.False(button.interactable);
            // Stopping the page's animations makes the button interactable again at once, without
            // waiting for grow's length.
            page.StopAllAnimations();
            Assert.True(button.interactable);
            AudioScene.Seconds(0.6f);
            // Only the first click and the click after the wait got through.
            Assert.Equal(2, clicks);
        }

        [Fact]
        public void AnAnimationSoundPlaysItsClipThroughTheAudioMaster()
        {
            Audio.AudioMaster master = AudioScene.Master(AudioScene.Mixer());
            var sound = Animation<AnimationSound>("Chime", 0f);
            // The clip is given as an asset link and loaded through the page-object interface; the
            // frame after loading lets the load complete before Play.
            sound.AudioClip = new AudioAssetLink("Assets/Resources/WelveTro/chime.wav", "");
            ((IPageObject)sound).Load();
            Engine.Frame();

            sound.Play();
            AudioSource source = master.GetComponentInChildren<AudioSource>();
            // Playing creates an AudioSource under the master, routed to its Master mixer group.
            Assert.Equal(("chime", "Master"), (source.clip.name, source.outputAudioMixerGroup.name));
            Assert.True(source.isPlaying);
            sound.Pause();
            Assert.False(source.isPlaying);
            sound.Play();
            Assert.True(source.isPlaying);
            sound.Stop();
            Engine.RunFrames(2);
            // Unity's overloaded == reports a destroyed object as null, so this checks that the
            // source was removed after Stop.
            Assert.True(source == null);
            ((IPageObject)sound).Unload();
        }
    }
}
