using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Job 5: choosing power-ups before a night (windowPowerUp, a scene object of the main menu,
    /// built here as the scene would hold it) and starting the night with them.
    /// </summary>
    public class PowerUpWindowTests : IDisposable
    {
        readonly GameHost host = new GameHost();
        readonly GameObject canvas;
        readonly windowPowerUp window;
        readonly DropItem[] slots;
        readonly GameObject details;
        readonly Text detailsTitle;

        public PowerUpWindowTests()
        {
            FrameLoop.Reset(InterfaceControllerManager.scene_MainMenu);

            canvas = UI("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster));
            GameController.SetUp(canvas);

            // The window starts hidden in the scene, as the menu's other windows do.
            GameObject root = new GameObject("windowPowerUp");
            root.SetActive(false);
            root.AddComponent<RectTransform>();
            root.transform.SetParent(canvas.transform, false);
            root.AddComponent<Image>();
            window = root.AddComponent<windowPowerUp>();
            window.window = UI("window", root);
            window.container = UI("container", window.window);
            window.prefabNode = NodePrefab();

            details = UI("details", window.window);
            window.details = details;
            window.detailsTitle = UI("title", details, typeof(Text)).GetComponent<Text>();
            window.detailsAbout = UI("about", details, typeof(Text)).GetComponent<Text>();
            window.detailsIcon = UI("icon", details, typeof(Image)).GetComponent<Image>();
            detailsTitle = window.detailsTitle;

            slots = new DropItem[3];
            for (int i = 0; i < slots.Length; i++)
            {
                GameObject go = UI("slot" + i, window.window, typeof(AudioSource));
                DropItem slot = go.AddComponent<DropItem>();
                slot._parent = window;
                slot.image = UI("image", go, typeof(Image)).GetComponent<Image>();
                slot.AmountFactor = UI("factor", go, typeof(Text)).GetComponent<Text>();
                slot.button = UI("clear", go, typeof(Button));
                slot.buttonSound = go.GetComponent<AudioSource>();
                slots[i] = slot;
            }
            window.slots = slots;
        }

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void TwoOwnedPowerUps_ChooseOne_NightStartsWithTheChosenOne()
        {
            List<PowerUp> configured = GameController.Instance.Configuration.PowerUps;
            PowerUp first = configured[0], second = configured[1];
            Own(first, second);
            window.logo = Logo();

            // The menu's start button: from the third night on, startNight opens the window.
            MainMenuController menu = Menu();
            AdvanceToNight(2);
            menu.startNight();
            FrameLoop.Run(1f);

            Assert.True(window.gameObject.activeInHierarchy);
            Assert.True(InterfaceControllerManager.Instance.isWindowPowerUpActive);
            PowerUpNodeSelect[] nodes = Nodes();
            Assert.Equal(new[] { first.ID, second.ID }, nodes.Select(n => n.id.ID).ToArray());
            Assert.Equal(new[] { "1", "1" }, nodes.Select(n => n.amount.GetComponent<Text>().text).ToArray());
            Assert.Equal(LanguageManager.Get("POWERUP_" + second.ID), nodes[1].title.GetComponent<Text>().text);
            Assert.All(slots, s => Assert.False(s.image.gameObject.activeSelf));
            Assert.False(details.activeSelf);

            nodes[1].Select();

            Assert.True(slots[0].image.gameObject.activeSelf);
            Assert.Same(second.Icon, slots[0].image.sprite);
            Assert.Equal("0", nodes[1].amount.GetComponent<Text>().text);
            Assert.True(details.activeSelf);
            Assert.Equal(LanguageManager.Get("POWERUP_" + second.ID), detailsTitle.text);

            window.confirmForm();
            Assert.True(FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == InterfaceControllerManager.scene_GamePlay
                && !InterfaceControllerManager.Instance.isLoading, 30f));

            Assert.Equal(new[] { second }, PlayerDataManager.Instance.AllocatedPowerUps.ToArray());
            // Nothing is spent before the night; the window flag stays set so the next menu visit
            // reopens the picker.
            Assert.Equal(2, PlayerDataManager.Instance.AvailablePowerUpsIds.Count);
            Assert.True(InterfaceControllerManager.Instance.isWindowPowerUpActive);
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void AllSlotsFull_NoFreeSlot_NodeKeepsItsLastUnit()
        {
            PowerUp p = GameController.Instance.Configuration.PowerUps[0];
            Own(p, p, p, p);
            window.AnimationIn();
            FrameLoop.Run(1f);
            PowerUpNodeSelect node = Assert.Single(Nodes());
            Assert.Equal("4", node.amount.GetComponent<Text>().text);

            for (int i = 0; i < 4; i++) node.Select();

            Assert.Null(window.getAvaiableSlot());
            Assert.All(slots, s => Assert.Same(p, s._powerup));
            Assert.Equal("1", node.amount.GetComponent<Text>().text);

            window.confirmForm();
            Assert.Equal(new[] { p, p, p }, PlayerDataManager.Instance.AllocatedPowerUps.ToArray());
        }

        [Fact]
        public void ClearingASlot_ReturnsTheUnit_AndTheNightGetsOnlyWhatIsLeft()
        {
            List<PowerUp> configured = GameController.Instance.Configuration.PowerUps;
            PowerUp first = configured[0], second = configured[1];
            Own(first, second);
            window.AnimationIn();
            FrameLoop.Run(1f);
            PowerUpNodeSelect[] nodes = Nodes();

            nodes[0].Select();
            nodes[1].Select();
            slots[0].clearPowerUp();

            Assert.Same(slots[0], window.getAvaiableSlot());
            Assert.Equal("1", nodes[0].amount.GetComponent<Text>().text);
            Assert.False(details.activeSelf);

            window.confirmForm();
            Assert.Equal(new[] { second }, PlayerDataManager.Instance.AllocatedPowerUps.ToArray());
        }

        [Fact]
        public void CloseAndReopen_SlotsEmpty_NodesNotDoubled()
        {
            List<PowerUp> configured = GameController.Instance.Configuration.PowerUps;
            PowerUp first = configured[0], second = configured[1];
            Own(first, second);
            window.AnimationIn();
            FrameLoop.Run(1f);
            Nodes()[0].Select();

            window.rejectForm();
            FrameLoop.Run(1f);
            Assert.False(window.gameObject.activeSelf);
            Assert.False(InterfaceControllerManager.Instance.isWindowPowerUpActive);

            window.AnimationIn();
            FrameLoop.Run(1f);

            Assert.True(window.gameObject.activeSelf);
            Assert.Equal(Vector3.one.x, window.window.transform.localScale.x, 3);
            PowerUpNodeSelect[] nodes = Nodes();
            Assert.Equal(2, nodes.Length);
            Assert.Equal("1", nodes[0].amount.GetComponent<Text>().text);
            Assert.All(slots, s => Assert.Null(s._powerup));
            Assert.Empty(FrameLoop.Exceptions);
        }

        [Fact]
        public void PowerUpBoughtInTheShop_IsOfferedInTheWindow()
        {
            GameConfiguration config = GameController.Instance.Configuration;
            PowerUp bought = config.PowerUps.First(p => !config.InitialPowerUpsIds.Contains(p.ID));
            PlayerDataManager.Instance.EarnMoney(bought.Price);
            Assert.True(GameController.Instance.unlockPowerUp(bought));

            window.AnimationIn();
            FrameLoop.Run(1f);

            Assert.Contains(Nodes(), n => n.id == bought);
        }

        // ---- scene building -------------------------------------------------------------------

        PowerUpNodeSelect[] Nodes()
        {
            return window.container.GetComponentsInChildren<PowerUpNodeSelect>();
        }

        static void Own(params PowerUp[] powerUps)
        {
            PlayerDataManager.Instance.AvailablePowerUpsIds.Clear();
            foreach (PowerUp p in powerUps)
                GameController.Instance.winPowerUp(p);
        }

        static void AdvanceToNight(int levelID)
        {
            while (PlayerDataManager.Instance.levelID < levelID)
                PlayerDataManager.Instance.ContinueToNextLevel();
        }

        MainMenuController Menu()
        {
            // Only startNight is exercised: the menu object stays inactive, so its scene setup
            // (Awake/Start) does not run here.
            GameObject go = new GameObject("MainMenu");
            go.SetActive(false);
            MainMenuController menu = go.AddComponent<MainMenuController>();
            menu.powerUpWindow = window;
            menu.Logo = window.logo;
            return menu;
        }

        static LogoAnimation Logo()
        {
            GameObject go = new GameObject("Logo");
            go.SetActive(false);
            go.AddComponent<RectTransform>();
            LogoAnimation logo = go.AddComponent<LogoAnimation>();
            logo.logo = UI("logo", go, typeof(Image));
            logo.label = UI("label", go, typeof(Text)).GetComponent<Text>();
            logo.LoadingCanvas = UI("loading", go, typeof(Canvas)).GetComponent<Canvas>();
            logo.LoadingBar = UI("bar", logo.LoadingCanvas.gameObject, typeof(Scrollbar)).GetComponent<Scrollbar>();
            GameObject particle = new GameObject("particle");
            particle.AddComponent<ParticleSystem>();
            particle.transform.SetParent(go.transform, false);
            logo.particle = particle.GetComponent<ParticleSystem>();
            logo.LoadingTimeLimits = new FloatRange { Min = 2f, Max = 4f };
            go.SetActive(true);
            return logo;
        }

        static GameObject NodePrefab()
        {
            GameObject go = new GameObject("PowerUpNodeSelect");
            go.AddComponent<RectTransform>();
            go.AddComponent<CanvasGroup>();
            PowerUpNodeSelect node = go.AddComponent<PowerUpNodeSelect>();
            node.title = UI("title", go, typeof(Text));
            node.icon = UI("icon", go, typeof(Image));
            node.amountContainer = UI("amountContainer", go);
            node.amount = UI("amount", node.amountContainer, typeof(Text));
            node.amountFactor = UI("factor", go, typeof(Text)).GetComponent<Text>();
            return go;
        }

        static GameObject UI(string name, GameObject parent, params Type[] components)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<RectTransform>();
            foreach (Type t in components) go.AddComponent(t);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
