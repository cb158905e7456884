using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Utils.UI;
using GameScreen;
using GameScreen.PopupHint.OnRiverText;
using I2.Loc;
using LevelPacks;
using Menu;
using Menu.LevelSelection.Grid;
using Menu.LevelSelection.WheelSelector;
using MultisceneManagers.IAP;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Utilities.AlphaAnimation;
using static Host.Build;
using AdsManager = MultisceneManagers.Ads.AdsManager;

namespace Host
{
    /// <summary>
    /// The engine's part of the four scenes: the objects, components and serialized fields that the
    /// scenes and their prefabs hold, and what the scenes wire (button targets, terms, animators).
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            LayerMask.Define("Background", 8);
            LayerMask.Define("Selector Segment", 9);
            Engine.RegisterScene(SceneNamesProvider.Preloader, Preloader);
            Engine.RegisterScene(SceneNamesProvider.Tutorial, () => Field(true));
            Engine.RegisterScene(SceneNamesProvider.Game, () => Field(false));
            Engine.RegisterScene(SceneNamesProvider.Menu, MainMenu);
        }

        private static void Preloader()
        {
            Camera("Main Camera", "MainCamera");
            Transform canvas = Add<Canvas>(Obj("Canvas")).transform;
            Image splash = Child<Image>("Splash", canvas, ("sprite", Art("Splash")));
            Add<AlphaAnimatedImage>(splash.gameObject);
            Add<PreloaderInitializator>(Obj("Preloader"), ("splashImage", splash), ("splashImage9_16", Art("Splash 9x16")),
                ("splashImage3_4", Art("Splash 3x4")), ("delayDuration", 1f), ("horizontalBorderFillRate", 0f));

            GameObject sound = Obj("SoundManager");
            AudioSource selector = Child<AudioSource>("Selector Source", sound.transform, ("clip", Sound("Selector Click")));
            SoundManager sounds = Add<SoundManager>(sound, ("efxSource", Child<AudioSource>("Effects Source", sound.transform)),
                ("ambientSource", Child<AudioSource>("Ambient Source", sound.transform)),
                ("draggingSource", Child<AudioSource>("Dragging Source", sound.transform)),
                ("defaultSnapshot", new AudioMixerSnapshot { name = "Default" }), ("winningSnapshot", new AudioMixerSnapshot { name = "Winning" }),
                ("rotateSelectorSouce", selector));
            foreach (FieldInfo clip in typeof(SoundManager).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                         .Where(f => f.FieldType == typeof(AudioClip)))
                clip.SetValue(sounds, Sound(clip.Name.TrimStart('_')));
            sounds.LevelSelectionAmbientMusic = Sound("Menu Music", 60);
            sounds.GameScreenAmbientAudioClips = new[] { Sound("Game Music 1", 60), Sound("Game Music 2", 60) };

            GameObject clouds = Obj("Clouds");
            var cloudStates = new RuntimeAnimatorController { name = "Clouds" }.State("Hidden")
                .State("Showing", 0.5f, "Shown", ScriptableObject.CreateInstance<CloudSound>()).State("Shown").State("Hiding", 0.5f, "Hidden")
                .Trigger("Show", "Hidden", "Showing").Trigger("Hide", "Shown", "Hiding");
            Add<CloudController>(clouds, ("animator", Animator(clouds, cloudStates)), ("animationDuration", 0.5f));
            Add<CloudScaler>(Sprite("Cloud", clouds.transform).gameObject, ("scale", 1.5f));

            Add<AnalyticsManager>(Obj("AnalyticsManager"));
            Add<AdsManager>(Obj("AdsManager"), ("androidAppKey", "stand-in-android-key"), ("iosAppKey", "stand-in-ios-key"),
                ("pattern", string.Empty), ("nextLevelPattern", string.Empty), ("spitPattern", ","));
            Add<TipManager>(Obj("TipManager"), ("giftReward", 3), ("rewardedTipsCount", 2), ("waitTime", new TimeContainer { Minutes = 30 }));

            GameObject shop = Obj("Shop");
            Add<Canvas>(shop);
            ShopButtonsManager shopButtons = Add<ShopButtonsManager>(shop);
            Text("ShopTitle", shop.transform, "Hints");
            Button("SmallPackButton", shop.transform, shopButtons.OnBuySmallTipsPack);
            Button("MediumPackButton", shop.transform, shopButtons.OnBuyMediumTipsPack);
            Button("LargePackButton", shop.transform, shopButtons.OnBuyLargeTipsPack);
            Button("WatchVideoButton", shop.transform, shopButtons.OnWatchRewardedeVideo);
            Button("CloseShopButton", shop.transform, shopButtons.OnShopClose);
            Add<AlphaAnimationObsolete>(shop, ("nonChildAdditionalComponents", new Component[0]));
            Add<IAPManager>(shop);
        }

        private static void Field(bool tutorial)
        {
            Camera main = Camera("Main Camera", "MainCamera");
            CameraZoomer zoomer = Add<CameraZoomer>(main.gameObject);
            Camera background = Camera("Background Camera");
            background.backgroundColor = new Color(0.4f, 0.7f, 0.4f);
            Camera screenshotCamera = Camera("Screenshot Camera");
            screenshotCamera.targetTexture = new RenderTexture(300, 400, 24) { name = "Screenshot" };
            screenshotCamera.gameObject.SetActive(false);

            GameObject fieldObject = Obj("Field");
            FieldTouchController touch = Add<FieldTouchController>(fieldObject);
            FieldScript field = Add<FieldScript>(fieldObject);
            Set(touch, "fieldscript", field);

            Transform canvas = Add<Canvas>(Obj("Canvas")).transform;
            UiButtonsController ui = null;
            GameRulesController rules = null;
            TextMeshProUGUI townSize = Text("TownSizeText", Obj("TownSizePanel", canvas).transform, string.Empty, "GameScreen.TownSize");
            Button menuButton = Button("MenuButton", canvas, () => ui.OnGoToMenuButtonPressed());
            Button clearButton = Button("ClearButton", canvas, () => ui.OnClearFieldButtonPressed());
            Button rulesButton = Button("RulesButton", canvas, () => rules.Show());
            Button hintButton = Button("HintButton", canvas, () => ui.OnTipPressed());
            HintButtonController hint = Add<HintButtonController>(Obj("Hint", canvas), ("button", hintButton),
                ("enabledButton", Art("Hint On")), ("disabledButton", Art("Hint Off")),
                ("buttonParticleEffect", Child<ParticleSystem>("HintParticles", canvas)), ("text", Text("HintCount", canvas, "0")));
            ui = Add<UiButtonsController>(Obj("UiButtons"), ("hintButtonController", hint), ("touchController", touch));

            GameObject rulesObject = Obj("GameRules", canvas, false);
            Add<AlphaAnimatedImage>(Child<Image>("RulesImage", rulesObject.transform, ("sprite", Art("Rules"))).gameObject);
            rules = Add<GameRulesController>(rulesObject, ("touchController", touch));
            Add<AlphaAnimatedImage>(Button("CloseRulesButton", rulesObject.transform, () => rules.Hide()).gameObject);

            GameObject levelComplete = LevelCompletePanel(canvas, background, screenshotCamera);
            if (!tutorial) AccentOverlay(canvas, ui);

            Sprite[] sides(string name) => Arts(name, 2).Select(s => Art(s.name, 1, 0.5f)).ToArray();
            var orientations = (Cell.CellOrientation[])Enum.GetValues(typeof(Cell.CellOrientation));
            Set(field, "uiCamera", main);
            Set(field, "CellPrefab", CellPrefab(orientations));
            Set(field, "UiTextTownsOnRiversPrefab", RiverTextPrefab());
            Set(field, "UiTextTown", Params(townSize, "SIZE"));
            if (!tutorial)
                Set(field, "UiLevelNumber", Params(Text("LevelNumberText", Obj("LevelNumberPanel", canvas).transform, string.Empty, "GameScreen.Level"), "NUMBER", "COUNT"));
            Set(field, "CornerPrefabs", Arts("Corner", 4).Select(s => Art(s.name, 0.5f, 0.5f)).ToArray());
            Set(field, "LeftPrefabs", Arts("Left Side", 2).Select(s => Art(s.name, 0.5f, 1)).ToArray());
            Set(field, "RightPrefabs", Arts("Right Side", 2).Select(s => Art(s.name, 0.5f, 1)).ToArray());
            Set(field, "TopPrefabs", sides("Top Side"));
            Set(field, "BottomPrefabs", sides("Bottom Side"));
            Set(field, "maxApproximationDelta", 0.5f);
            Set(field, "uiHintButtonButton", hint);
            Set(field, "gameRulesButton", rulesButton);
            Set(field, "townsOnRiverTextIncrementVisualizatorSprite", Art("Increment"));
            GameObject edge = Engine.Prefab("Edge");
            edge.tag = "FieldEdge";
            Set(field, "edgePrefab", Add<SpriteRenderer>(edge));
            field.UILevelCompletePanel = levelComplete;
            field.UIMenuButton = menuButton.gameObject;
            field.UIClearFieldButton = clearButton.gameObject;
            field.types = Enumerable.Range(0, 16).Select(i => new Town.OutlineType
            {
                Neighbours = new Cell.NeighboursStruct { Top = (i & 1) != 0, Right = (i & 2) != 0, Bottom = (i & 4) != 0, Left = (i & 8) != 0 },
                View = Art("Outline " + i), InnerGlow = Art("Inner Glow " + i), OutterGlow = Art("Outer Glow " + i)
            }).ToArray();
            field.stateSettings = ((Town.ComplitionState[])Enum.GetValues(typeof(Town.ComplitionState))).Select(state => new Town.StateSetting
            {
                State = state, OutlineColor = state == Town.ComplitionState.Overcomplete ? new Color(1, 0.3f, 0.3f) : Color.white,
                InnerGlowColor = Color.white, OutterGlowColor = Color.white
            }).ToArray();
            field.RightTownCellsColor = Color.white;
            field.WrongTownCellsColor = new Color(1, 0.5f, 0.5f);

            Scenery();
            GameObject backgroundCanvas = Add<Canvas>(Obj("BackgroundCanvas"), ("renderMode", RenderMode.ScreenSpaceCamera)).gameObject;
            RawImage backgroundImage = Child<RawImage>("BackgroundImage", backgroundCanvas.transform);
            Add<RenderBackground>(backgroundImage.gameObject, ("backgroundImage", backgroundImage), ("backgroundCamera", background));

            if (tutorial) TutorialObjects(canvas, zoomer, rulesButton);
            else Walker();
        }

        private static Cell CellPrefab(Cell.CellOrientation[] orientations)
        {
            GameObject cell = Engine.Prefab("Cell");
            cell.layer = LayerMask.NameToLayer("Background");
            Transform t = cell.transform;
            Sprite("SandBackground", t);
            Child<SpriteRenderer>("River", t);
            Sprite("Grass", t);
            Sprite("Bottom Slice", t);
            Obj("Houses", t);
            SpriteRenderer stone = Child<SpriteRenderer>("Stone", t);
            GameObject outline = Obj("Outline", t);
            Add<OutlineController>(outline, ("outlineRenderer", Sprite("Outline Sprite", outline.transform)),
                ("innterGlowEffectRenderer", Sprite("Inner Glow", outline.transform)), ("outterGlowEffectRenderer", Sprite("Outer Glow", outline.transform)));
            Add<BoxCollider>(cell);

            GameObject house = Engine.Prefab("House");
            Add<SpriteRenderer>(house, ("sprite", Art("House")));
            GameObject windmill = Obj("Windmill", house.transform);
            Add<MeshRenderer>(windmill);
            Add<Houses.Rotation>(windmill, ("speed", 30f));

            return Add<Cell>(cell, ("DarkSandBackground", Art("Dark Sand")), ("LightSandBackground", Art("Light Sand")),
                ("Grass", orientations.Select(o => new Cell.SpriteVariants { CellOrientation = o, PossibleSprites = new[] { Art("Grass " + o) } }).ToArray()),
                ("Rivers", orientations.Where(o => o != Cell.CellOrientation.DefaultNoRiver)
                    .Select(o => new Cell.SpriteVariants { CellOrientation = o, PossibleSprites = new[] { Art("River " + o) } }).ToArray()),
                ("Stones", Arts("Stone", 2)),
                ("Houses", orientations.Select(o => new Cell.GameobjectVariants { CellOrientation = o, PossibleGameobjects = new[] { house } }).ToArray()),
                ("backgroundSlices", Arts("Bottom Slice", 2)), ("stoneRenderer", stone));
        }

        private static TownsOnRiverText RiverTextPrefab()
        {
            GameObject text = Engine.Prefab("TownsOnRiverText");
            SpriteRenderer pad = Sprite("Pad", text.transform, Art("Pad", 0.8f, 0.8f));
            Add<ConstantPhysicalSizeScaler>(pad.gameObject, ("referenceCameraSize", 5f));
            return Add<TownsOnRiverText>(text, ("text", Child<TextMeshPro>("Count", text.transform)), ("view", Sprite("Check", text.transform)),
                ("pad", pad), ("incomplete", Color.white), ("overcolplete", new Color(1, 0.3f, 0.3f)), ("right", new Color(0.3f, 1, 0.3f)),
                ("animationDuration", 0.3f), ("animationCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 1.3f), new Keyframe(1, 1))),
                ("colorCurve", AnimationCurve.Linear(0, 0, 1, 1)));
        }

        private static GameObject LevelCompletePanel(Transform canvas, Camera background, Camera screenshotCamera)
        {
            VfxController vfx = Add<VfxController>(Obj("LevelCompleteVfx", null, false));
            Canvas frame = Add<Canvas>(Obj("ScreenshotFrame", null, false));
            GameObject photo = Obj("SharePhoto", canvas);
            var photoStates = Animation("Folded", "Shown").Trigger("Show", null, "Shown");
            SharePhotoController share = Add<SharePhotoController>(photo, ("photoImage", Child<Image>("Photo", photo.transform)),
                ("animationController", Animator(photo, photoStates)));
            Screenshot screenshot = Add<Screenshot>(Obj("Screenshot"), ("screenshotCamera", screenshotCamera), ("backgroundCamera", background),
                ("sharePhotoController", share), ("screenshotCanvas", frame));

            GameObject panel = Obj("LevelCompletePanel", canvas, false);
            TextMeshProUGUI tape = Text("TapeText", panel.transform, string.Empty, "GameScreen.LevelComplete");
            Params(tape, "NUMBER");
            Add<TapeText>(tape.gameObject);
            Add<AlphaAnimatedTextMeshProUi>(tape.gameObject);
            Button next = Button("NextLevelButton", panel.transform);
            Button menu = Button("PanelMenuButton", panel.transform);
            Button shareButton = Button("ShareButton", panel.transform);
            foreach (Button button in new[] { next, menu, shareButton }) Add<AlphaAnimatedImage>(button.gameObject);
            Add<LevelCompletePanelController>(panel, ("vfxController", vfx), ("screenshot", screenshot), ("minBlurValue", 0f),
                ("nextLevelButton", next), ("menuButton", menu), ("shareScreenshotButton", shareButton));
            return panel;
        }

        private static void AccentOverlay(Transform canvas, UiButtonsController ui)
        {
            GameObject accentObject = Obj("Accent", canvas);
            Accent accent = null;
            Image mask = Child<Image>("AccentMask", accentObject.transform);
            Image dimout = Child<Image>("AccentDimout", accentObject.transform);
            GameObject finger = Obj("AccentFinger", accentObject.transform);
            Button useTip = Button("AccentTipButton", accentObject.transform, () => accent.UseTip());
            foreach (GameObject child in new[] { mask.gameObject, dimout.gameObject, finger, useTip.gameObject }) child.SetActive(false);
            accent = Add<Accent>(accentObject, ("mask", mask), ("dimout", dimout), ("fingerAnimator", Animator(finger, Animation("Tap"))),
                ("uiButtonsController", ui));
        }

        private static void Scenery()
        {
            CollisionObject Decoration(string name, float radius)
            {
                GameObject prefab = Engine.Prefab(name);
                Add<SpriteRenderer>(prefab, ("sprite", Art(name)));
                return Add<CollisionObject>(prefab, ("radius", radius), ("scale", 1f));
            }

            Add<ObjectGenerator>(Obj("Scenery"), ("offsetFromField", 0.5f), ("CollectionOfObjectsForSpawn", new List<ObjectGenerator.ObjectsForSpawn>
            {
                new ObjectGenerator.ObjectsForSpawn
                {
                    objects = new[] { Decoration("tree", 0.4f), Decoration("bush", 0.3f) }, probability = new[] { 0.6f, 0.4f },
                    curve = AnimationCurve.Linear(0, 0.3f, 1, 1), Density = 0.08f, minDepth = 1, maxDepth = 2, minScale = 0.8f, maxScale = 1.2f
                },
                new ObjectGenerator.ObjectsForSpawn
                {
                    objects = new[] { Decoration("ground patch", 0.6f) }, probability = new[] { 1f },
                    curve = AnimationCurve.Linear(0, 1, 1, 1), Density = 0.03f, minDepth = 3, maxDepth = 3
                }
            }));
        }

        private static void Walker()
        {
            GameObject walker = Obj("Walker");
            walker.transform.position = new Vector3(-3, -7, 1);
            Type pointType = typeof(Movement).GetNestedType("PathPoint", BindingFlags.NonPublic);
            var points = Array.CreateInstance(pointType, 3);
            Vector3[] spots = { new Vector3(-3, -7), new Vector3(3, -7), new Vector3(0, -8) };
            for (int i = 0; i < spots.Length; i++)
            {
                object point = Activator.CreateInstance(pointType);
                pointType.GetField("point").SetValue(point, spots[i]);
                pointType.GetField("waitTime").SetValue(point, 1f);
                points.SetValue(point, i);
            }
            Add<Movement>(walker, ("pathPoints", points), ("animator", Animator(walker, Animation("Idle"))),
                ("view", Sprite("Walker View", walker.transform)), ("movementSpeed", 1f));
        }

        private static void TutorialObjects(Transform canvas, CameraZoomer zoomer, Button rulesButton)
        {
            GameObject panel = Obj("TutorialPanel", canvas);
            var panelStates = new RuntimeAnimatorController { name = "Tutorial Panel" }.State("Invisible")
                .State("Appearing", 0.4f, "Visible").State("Visible").State("Disappearing", 0.4f, "Invisible")
                .Trigger("Show", "Invisible", "Appearing").Trigger("Hide", "Visible", "Disappearing");
            Animator(panel, panelStates);
            Tutorial.TutorialUIController panelController = Add<Tutorial.TutorialUIController>(panel,
                ("noImageText", Text("MessageText", panel.transform)), ("underImageText", Text("MessageUnderImageText", panel.transform)),
                ("image", Child<Image>("MessageImage", panel.transform)));

            GameObject accentObject = Obj("TutorialAccent");
            SpriteRenderer mask = Sprite("TutorialAccentMask", accentObject.transform);
            mask.drawMode = SpriteDrawMode.Sliced;
            AccentController accent = Add<AccentController>(accentObject, ("isUI", false), ("mask", mask),
                ("dimout", Sprite("TutorialAccentDimout", accentObject.transform)), ("others", new GameObject[0]));

            GameObject glow = Obj("RiverGlow", null, false);
            SpriteRenderer outer = Add<SpriteRenderer>(glow, ("sprite", Art("River Glow")));
            Add<Gameplay.GlowPulsation>(glow, ("outterRenderer", outer), ("innerRenderer", Sprite("Inner River Glow", glow.transform)),
                ("lerpCurve", new AnimationCurve(new Keyframe(0, 0.3f), new Keyframe(0.5f, 1), new Keyframe(1, 0.3f)) { postWrapMode = WrapMode.Loop }));

            GameObject Effect(string name)
            {
                GameObject effect = Obj(name, null, false);
                effect.AddComponent<ParticleSystem>();
                return effect;
            }

            Add<TutorialController>(Obj("Tutorial"), ("zoomer", zoomer), ("accentController", accent), ("tutorialUiController", panelController),
                ("gameRulesButton", rulesButton), ("goodSign", Art("Good Sign")), ("wrongSign", Art("Wrong Sign")), ("attentionSign", Art("Attention Sign")),
                ("welcomeParticleEffect", Effect("WelcomeEffect")), ("congratulationsParticleEffect", Effect("CongratulationsEffect")),
                ("riverGlowSprite", outer), ("verticalFingerPrefab", PointerPrefab("Vertical Finger")),
                ("horizontalFingerPrefab", PointerPrefab("Horizontal Finger")), ("tapFingerPrefab", PointerPrefab("Tap Finger")),
                ("pointingArrow", PointerPrefab("Pointing Arrow")));
        }

        private static void MainMenu()
        {
            Camera main = Camera("Main Camera", "MainCamera", 8.9f);
            Add<MenuCameraScaler>(main.gameObject, ("width", 10f));
            MenuController menu = Add<MenuController>(Obj("Menu"));
            Packs packs = Packs.Instance;

            GameObject wheelObject = Obj("Wheel");
            wheelObject.transform.position = new Vector3(0, 3.5f, 0);
            TextMeshPro timerText = Child<TextMeshPro>("TimerText", wheelObject.transform);
            GameObject segment = Engine.Prefab("Segment");
            segment.layer = LayerMask.NameToLayer("Selector Segment");
            Add<SpriteRenderer>(segment, ("sprite", Art("Segment")));
            Add<BoxCollider2D>(segment, ("size", new Vector2(1.5f, 1.5f)));
            Segment segmentPrefab = Add<Segment>(segment, ("numberText", Child<TextMeshPro>("Number", segment.transform)),
                ("material", new Material("Segment")), ("materialCompleted", new Material("Segment Completed")),
                ("higlightedMaterialCompleted", new Material("Segment Completed Highlighted")), ("higlightedMaterial", new Material("Segment Highlighted")));
            GetMorePacksButton morePacks = Add<GetMorePacksButton>(Obj("GetMorePacks", wheelObject.transform));
            Add<SpriteRenderer>(morePacks.gameObject, ("sprite", Art("More Packs")));
            RotationWheel wheel = Add<RotationWheel>(wheelObject, ("maxRotationSpeed", 20f), ("snapSpeed", 2f), ("whenClickedSpeed", 6f),
                ("minSpeedToBeginSnap", 3f), ("drag", 2f), ("egdeLockAngle", 10f), ("newPackAvailableSpeed", 4f),
                ("timerText", timerText), ("timerPad", Sprite("TimerPad", wheelObject.transform)), ("getMorePacksButton", morePacks),
                ("packs", packs), ("rotationSegment", segmentPrefab),
                ("timer", Add<Utilities.Timer>(Obj("Timer", wheelObject.transform), ("id", 0), ("text", timerText))));

            GameObject gridObject = Obj("LevelsGrid");
            GameObject button = Engine.Prefab("LevelButton");
            Add<BoxCollider2D>(button, ("size", new Vector2(1.6f, 1.6f)));
            SpriteRenderer island = Sprite("Island", button.transform);
            Add<AlphaAnimatedSprite>(island.gameObject);
            LevelButton buttonPrefab = Add<LevelButton>(button, ("islandSpriteRenderer", island),
                ("soaringParticles", Child<ParticleSystem>("Soaring", button.transform)),
                ("unsolvedLevelSprites", Arts("Island", 4).ToList()), ("solvedLevelSprites", Arts("Solved Island", 4).ToList()));
            ObjectGrid grid = Add<ObjectGrid>(gridObject, ("rowCount", 1), ("background", Sprite("GridBackground", gridObject.transform).transform),
                ("gridItemPrefab", buttonPrefab), ("packs", packs), ("gridShape", new Rect(0, 0, 8, 2.5f)), ("itemCount", 0));

            Transform canvas = Add<Canvas>(Obj("Canvas")).transform;
            InfoWindowController popup = null;
            InvisibleRaycastTarget blocker = Add<InvisibleRaycastTarget>(Obj("PopupBlocker", canvas));
            Add<Button>(blocker.gameObject).onClick.AddListener(() => popup.HideWindow());
            GameObject popupObject = Obj("Popup", canvas);
            TextMeshProUGUI PopupText(string name, string text, string term = null)
            {
                TextMeshProUGUI label = Text(name, popupObject.transform, text, term);
                Add<AlphaAnimatedTextMeshProUi>(label.gameObject);
                return label;
            }
            TextMeshProUGUI header = PopupText("PopupHeader", "Pack");
            TextMeshProUGUI packNumber = PopupText("PackNumber", string.Empty);
            TextMeshProUGUI price = PopupText("PriceText", string.Empty, "LevelSelection.Price");
            LocalizationParamsManager priceParam = Params(price, "PRICE");
            Image lamp = Child<Image>("Lamp", popupObject.transform, ("sprite", Art("Lamp")));
            Button buy = Button("BuyPackButton", popupObject.transform, () => popup.GetNextPack(), () => menu.OnConfirmButtonClick());
            Button close = Button("ClosePopupButton", popupObject.transform, () => popup.HideWindow());
            foreach (Component image in new Component[] { lamp, buy, close }) Add<AlphaAnimatedImage>(image.gameObject);
            popup = Add<InfoWindowController>(popupObject, ("header", header), ("packNumberText", packNumber), ("getPackPriceText", price),
                ("priceParam", priceParam), ("lamp", lamp), ("raycastDisabler", blocker),
                ("settings", Set(new TimePriceSettings(), "pricePerHour", 5)));

            Button gift = Button("GiftButton", canvas, () => menu.OnGiftButtonClick());
            Add<GiftButtonController>(gift.gameObject, ("button", gift));
            Button plus = Button("PlusButton", canvas, () => IAPManager.Instance.ChangeVisibility(true));
            foreach (string language in new[] { "English", "Russian" })
            {
                Button languageButton = Button(language + "Button", canvas);
                languageButton.onClick.AddListener(Add<SetLanguage>(languageButton.gameObject, ("_Language", language)).ApplyLanguage);
            }
            Add<SetLanguageDropdown>(Add<Dropdown>(Obj("LanguageDropdown", canvas)).gameObject);

            Set(menu, "selector", wheel);
            Set(menu, "levelsGrid", grid);
            Set(menu, "popupWindow", popup);
            Set(menu, "pointer", PointerPrefab("Pointer"));
            Set(menu, "giftButton", gift);
            Set(menu, "plusButton", plus);
        }
    }
}
