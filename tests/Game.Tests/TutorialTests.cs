using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Job 16: the tutorials of the first story nights, the cockroach tutorial and the help
    /// screen of the pause menu (scenes from NightScenes in GameOverTests.cs).
    /// </summary>
    public class TutorialTests : IDisposable
    {
        readonly GameHost host = new GameHost();

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void FirstNight_SlidesThenStepByStepPizza_TutorialEndsWithTheFirstPizza()
        {
            NightScenes scenes = NightScenes.Launch(host);
            scenes.StartNight();
            NightObjects night = scenes.Night;
            TutorialController tutorial = night.tutorial;

            // The intro slides, over a paused night.
            Assert.True(night.firstSteps.gameObject.activeSelf);
            Assert.Equal(new[] { true, false, false }, night.firstSteps.slides.Select(s => s.gameObject.activeSelf).ToArray());
            Assert.False(GamePlayController.Instance.IsRunning);
            night.firstSteps.NextSlide();
            night.firstSteps.NextSlide();
            Assert.Equal(new[] { false, false, true }, night.firstSteps.slides.Select(s => s.gameObject.activeSelf).ToArray());

            // The last slide's button: the hand shows each step of the first pizza.
            tutorial.CallBackFirstStepsInfo();
            Assert.False(night.firstSteps.gameObject.activeSelf);
            Assert.True(tutorial.hand.activeSelf);
            Assert.True(GamePlayController.Instance.IsRunning);
            Animator hand = tutorial.GetComponent<Animator>();
            Assert.Equal(LanguageManager.Get("TUTORIAL_STEP_01"), tutorial.Speech.text);
            Assert.Equal("Molho", hand.lastPlayedState);

            FrameLoop.Run(1f);
            scenes.DropIngredient("Molho");
            Assert.Equal(LanguageManager.Get("TUTORIAL_STEP_02"), tutorial.Speech.text);
            Assert.Equal("Queijo", hand.lastPlayedState);
            scenes.DropIngredient("Queijo");
            Assert.Equal(LanguageManager.Get("TUTORIAL_STEP_03"), tutorial.Speech.text);
            Assert.Equal("Tomate", hand.lastPlayedState);
            scenes.DropIngredient("Tomate");
            Assert.Equal(LanguageManager.Get("TUTORIAL_STEP_04"), tutorial.Speech.text);
            Assert.Equal("Forno", hand.lastPlayedState);

            // Into the oven: the tutorial closes and the pizza is sold once baked.
            scenes.SwipePizzaToOven();
            Assert.False(tutorial.gameObject.activeSelf);
            FrameLoop.Run(4f);
            Assert.True(GamePlayController.Instance.scoreMoney > 0, GameHost.Errors());
            Assert.Equal(1, night.oven.BakedPizzas);

            // The next pizza is made without it.
            scenes.DropIngredient("Molho");
            Assert.False(tutorial.gameObject.activeSelf);
            Assert.Empty(FrameLoop.Exceptions);
        }
    }
}
