/*
 * Builds two scenes in code and registers them with Host under the build indices Titulo and Nivel;
 * each builder creates GameObjects, adds components, fills their fields and wires UnityEvent
 * listeners. The title builder makes the menu canvas, linked buttons whose clicks call MenuManager
 * and then a NavigationSystem sound, a mute icon, and a deactivated music object handed to
 * MenuManager as its prefab. The level builder makes the player, bubble, barrier and button, a
 * deactivated projectile template shared by every shooter, a deactivated enemy template for the
 * spawner, the result screens and GameUIManager's pause and controls menus. Private fields are
 * filled by name through Set.
 */
using System;
using System.Reflection;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the game's two scenes from src/'s classes, in place of Unity's scene files: the objects,
/// the inspector values and the UnityEvent listeners that those scenes hold.
/// </summary>
public static class Escenas
{
    /// <summary>
    /// These are the build indices used throughout: MenuManager.gameScene, ResultadoDeJuego's
    /// menuScene and GameUIManager's two scene fields all hold one of them.
    /// </summary>
    public const int Titulo = 0, Nivel = 1;

    public static void Registrar()
    {
        // Passing the method group hands Host the builder itself; nothing is constructed by this
        // call.
        Host.AddScene(Titulo, ConstruirTitulo);
        Host.AddScene(Nivel, ConstruirNivel);
    }

    /// <summary>
    /// The main menu starts visible (alpha 1) while the credits, about and loading groups start at
    /// alpha 0, so Grupo also leaves those three non-interactable.
    /// </summary>
    static void ConstruirTitulo()
    {
        // The button lambdas below capture this nav and the local CanvasGroups, which are all
        // assigned before any lambda is created.
        NavigationSystem nav = Navegacion();
        var menu = Obj("MenuManager").AddComponent<MenuManager>();
        Transform canvas = Obj("Canvas", null, typeof(RectTransform)).transform;

        CanvasGroup main = Grupo("MainMenu", canvas, 1);
        CanvasGroup creditsMenu = Grupo("CreditsMenu", canvas, 0);
        CanvasGroup aboutMenu = Grupo("AboutMenu", canvas, 0);
        CanvasGroup loading = Grupo("LoadingScreen", canvas, 0);
        Navigable play = Boton("play", main.transform, () => { menu.StartGame(); nav.PlaySelectedSFX(); });
        Navigable credits = Boton("credits", main.transform, () => { menu.OpenSubMenu(creditsMenu); nav.PlaySelectedSFX(); });
        Navigable about = Boton("about", main.transform, () => { menu.OpenSubMenu(aboutMenu); nav.PlaySelectedSFX(); });
        Navigable quit = Boton("quit", main.transform, () => { menu.QuitGame(); nav.PlaySelectedSFX(); });
        // This gives the vertical chain play, credits, about, quit; play.up and quit.down stay
        // unset, so the chain has ends rather than wrapping.
        Enlazar(play, credits, about, quit);
        // Each sub-menu has a single back button, so it is not linked to anything, and it plays
        // the close sound rather than the select sound.
        Boton("back", creditsMenu.transform, () => { menu.CloseSubMenu(creditsMenu); nav.PlayCloseMenuSFX(); });
        Boton("back", aboutMenu.transform, () => { menu.CloseSubMenu(aboutMenu); nav.PlayCloseMenuSFX(); });
        Image bar = Obj("LoadingBar", loading.transform, typeof(RectTransform)).AddComponent<Image>();

        GameObject mute = Obj("mute", canvas, typeof(RectTransform), typeof(Button), typeof(Image));
        var icon = mute.AddComponent<SwitchSoundIcon>();
        // SwitchSoundIcon gets the same Image that the mute Button sits on.
        icon.image = mute.GetComponent<Image>();
        // Both sprites are blank and differ only in name, which is what Program's show command
        // prints as sprite=.
        icon.muteIcon = new Sprite { name = "muteIcon" };
        icon.unmuteIcon = new Sprite { name = "unmuteIcon" };

        // The title's black screen starts opaque, so Grupo makes it interactable and
        // raycast-blocking too.
        CanvasGroup black = Grupo("BlackScreen", canvas, 1);

        // The music object is built complete and then deactivated at the end of this block;
        // MenuManager receives it as musicManagerPrefab instead of it running as a live manager in
        // this scene.
        GameObject music = Obj("MusicManager");
        var manager = music.AddComponent<MusicManager>();
        manager.musicSource = music.AddComponent<AudioSource>();
        manager.musicSourceAux = music.AddComponent<AudioSource>();
        manager.musicSource.loop = manager.musicSourceAux.loop = true;
        // Clip takes seconds: 60 s at 44100 Hz gives a mono clip of 2,646,000 samples.
        manager.menuMusic = Clip("menuMusic", 60);
        manager.gameplayMusic = Clip("gameplayMusic", 90);
        manager.fightMusic = Clip("fightMusic", 75);
        manager.victoryMusic = Clip("victoryMusic", 30);
        music.SetActive(false);

        // Set looks fields up by name with NonPublic | Instance flags only, so a misspelled name
        // or a public field makes GetField return null and SetValue then throws when this builder
        // runs.
        menu.gameScene = Nivel;
        menu.musicManagerPrefab = music;
        Set(menu, "blackScreen", black);
        Set(menu, "playButton", play.transform);
        Set(menu, "creditsButton", credits.transform);
        Set(menu, "aboutButton", about.transform);
        Set(menu, "quitButton", quit.transform);
        Set(menu, "muteButton", mute.GetComponent<Button>());
        Set(menu, "mainMenu", main);
        Set(menu, "creditsMenu", creditsMenu);
        Set(menu, "aboutMenu", aboutMenu);
        Set(menu, "loadingScreen", loading);
        Set(menu, "loadingBar", bar);
    }

    /// <summary>
    /// Roots are created in a fixed order here because later objects take references to earlier
    /// ones: the projectile before the shooters, the counter before the spawner, and the cursor
    /// manager before the menus and result events.
    /// </summary>
    static void ConstruirNivel()
    {
        NavigationSystem nav = Navegacion();
        var cursor = Obj("CursorManager").AddComponent<CursorManager>();
        // showCursor is private, so it goes through Set and starts false.
        Set(cursor, "showCursor", false);

        // The projectile template gets a 0.3 by 0.3 trigger collider and is deactivated; both the
        // player's and the enemy's Disparo point at this one object as proyectilPrefab.
        GameObject proyectil = Obj("Proyectil", null, typeof(Proyectil), typeof(Rigidbody2D));
        Collider(proyectil, 0.3f, 0.3f, true);
        proyectil.SetActive(false);

        GameObject player = Obj("Player", null, typeof(Rigidbody2D), typeof(Animator));
        player.tag = "Player";
        // Obj zeroes the local position, so any other start point is set after creation: the
        // player starts at (2, 0) with a solid 1 by 2 collider.
        player.transform.position = new Vector3(2, 0);
        Collider(player, 1, 2, false);
        // This stands in for an animation clip's length: the playerIdle state reports 0.5 s
        // through GetCurrentAnimatorStateInfo.
        player.GetComponent<Animator>().SetStateLength("playerIdle", 0.5f);
        var movimiento = player.AddComponent<Movimiento2D>();
        movimiento.sprite = Obj("Sprite", player.transform).transform;
        player.AddComponent<AnimacionPersonaje>();
        // Tirador adds the Disparo and its firing point; ControlDisparo then receives both the
        // movement and the shooting components.
        Disparo disparo = Tirador(player, proyectil);
        var control = player.AddComponent<ControlDisparo>();
        control.movimiento = movimiento;
        control.disparo = disparo;
        // Each shot plays one of the three "shot" clips with a random pitch and volume, from an
        // AudioSource that Sonidos adds to the player.
        disparo.AlDisparar.AddListener(Sonidos(player, "shot").ReproducirClipAlAzar);

        // The bubble stays at the origin with a 3 by 3 trigger collider; its health Slider sits on
        // its own root object, outside the canvas.
        GameObject burbuja = Obj("Burbuja");
        burbuja.tag = "Burbuja";
        Collider(burbuja, 3, 3, true);
        var vida = burbuja.AddComponent<VidaPersonaje>();
        vida.barraDeVida = Obj("BarraDeVida", null, typeof(RectTransform)).AddComponent<Slider>();
        // The event is created before AddListener, since AddListener on a null UnityEvent field
        // would throw.
        vida.AlRecibirDaño = new UnityEvent();
        vida.AlRecibirDaño.AddListener(Sonidos(burbuja, "hit").ReproducirClipAlAzar);

        // The barrier stands at (-6, 0) with a solid 1 by 4 collider, and its damage event is
        // created with no listeners.
        GameObject barrera = Obj("Barrera");
        barrera.transform.position = new Vector3(-6, 0);
        Collider(barrera, 1, 4, false);
        barrera.AddComponent<BarreraProtectora>().AlRecibirDaño = new UnityEvent();
        GameObject boton = Obj("Boton");
        boton.transform.position = new Vector3(-4, -1);
        Collider(boton, 2, 1, true);
        // The button at (-4, -1) is a 2 by 1 trigger and is given the barrier's GameObject, not a
        // component of it.
        boton.AddComponent<BotonActivador>().barraProtectora = barrera;

        Transform canvas = Obj("Canvas", null, typeof(RectTransform)).transform;
        var contador = Obj("Contador").AddComponent<ContadorVictoria>();
        // The countdown starts at 30; its text is a TextMeshPro label under the canvas.
        contador.tiempoRestante = 30;
        contador.textoContador = Texto("TextoContador", canvas);

        GameObject enemigo = Obj("Enemigo", null, typeof(Rigidbody2D), typeof(Animator));
        Collider(enemigo, 1, 2, false);
        var movimientoEnemigo = enemigo.AddComponent<MovimientoEnemigo>();
        movimientoEnemigo.disparo = Tirador(enemigo, proyectil);
        movimientoEnemigo.AlRecibirDanio = new UnityEvent();
        // The enemy template shares the projectile template and is deactivated; it reaches play
        // only as the spawner's enemigoPrefab.
        enemigo.SetActive(false);

        var spawner = Obj("EnemySpawner").AddComponent<EnemySpawner>();
        spawner.hordas = 5;
        // The two spawn points are roots placed at x = -25 and x = 25 on either side of the
        // origin.
        spawner.spawnPoints = new[] { Obj("SpawnIzquierda").transform, Obj("SpawnDerecha").transform };
        spawner.spawnPoints[0].position = new Vector3(-25, 0);
        spawner.spawnPoints[1].position = new Vector3(25, 0);
        spawner.contador = contador;
        spawner.enemigoPrefab = enemigo;
        // In each of these pairs x is the lower bound and y the upper one, for example 2 and 7
        // enemies per horde or 50 and 150 health.
        spawner.enemigosPorHorda = new Vector2Int(2, 7);
        spawner.vidaMinMax = new Vector2Int(50, 150);
        spawner.dañoMinMax = new Vector2Int(1, 9);
        spawner.velMinMax = new Vector2(100, 150);
        spawner.disparoMinMax = new Vector2(0.5f, 2);

        var resultado = Obj("ResultadoDeJuego").AddComponent<ResultadoDeJuego>();
        resultado.pantallaVictoria = Grupo("PantallaVictoria", canvas, 0);
        resultado.pantallaDerrota = Grupo("PantallaDerrota", canvas, 0);
        resultado.contadorMenuTexto = Texto("TextoRegreso", canvas);
        resultado.loadMenuDelay = 3;
        // menuScene is private on ResultadoDeJuego, unlike the public fields above, so it goes
        // through Set.
        Set(resultado, "menuScene", Titulo);
        resultado.AlGanarJuego = new UnityEvent();
        resultado.AlPerderJuego = new UnityEvent();
        // Winning plays the victory music through a static MusicManager method and shows the
        // cursor; losing only shows the cursor.
        resultado.AlGanarJuego.AddListener(MusicManager.PlayVictoryMusic);
        resultado.AlGanarJuego.AddListener(() => cursor.ShowCursor = true);
        resultado.AlPerderJuego.AddListener(() => cursor.ShowCursor = true);

        var ui = Obj("GameUIManager").AddComponent<GameUIManager>();
        ui.menuScene = Titulo;
        ui.gameScene = Nivel;

        CanvasGroup pausaCanvas = Grupo("Pausa", canvas, 0);
        // Escape toggles the pause menu; Menu wires it to pause the game and show the cursor on
        // opening, and to undo both on closing.
        GameUIManager.GameMenu pausa = Menu("pausa", pausaCanvas, KeyCode.Escape, ui, cursor);
        var titulo = Obj("Titulo", pausaCanvas.transform, typeof(RectTransform)).AddComponent<RectTransformAnimator>();
        // The title clips run in order of use: restart snaps to (0, 300) in zero time, showTitle
        // eases down to (0, 150) over 0.4 s with OutBack, idle grows it to 420 by 110 over 1 s,
        // and hide returns it to (0, 300) over 0.3 s.
        titulo.clips.Add(ClipUI("restart", new Vector2(0, 300), new Vector2(400, 100), 0, Ease.Linear));
        titulo.clips.Add(ClipUI("showTitle", new Vector2(0, 150), new Vector2(400, 100), 0.4f, Ease.OutBack));
        titulo.clips.Add(ClipUI("idle", new Vector2(0, 150), new Vector2(420, 110), 1, Ease.Linear));
        titulo.clips.Add(ClipUI("hide", new Vector2(0, 300), new Vector2(400, 100), 0.3f, Ease.OutCubic));
        pausa.animators = new[] { titulo };
        // These buttons get no onClick listener, because their actions reach GameUIManager through
        // pausa.buttons below.
        Navigable continuar = Boton("continue", pausaCanvas.transform, null);
        Navigable controls = Boton("controls", pausaCanvas.transform, null);
        Navigable restart = Boton("restart", pausaCanvas.transform, null);
        Navigable volver = Boton("menu", pausaCanvas.transform, null);
        Navigable sound = Boton("sound", pausaCanvas.transform, null);
        // The chain runs continue, controls, restart, menu, sound, and continue starts as the
        // active button.
        Enlazar(continuar, controls, restart, volver, sound);
        pausa.activeButton = continuar;
        // Each Accion event runs the menu action first and the select sound second.
        pausa.buttons = new[]
        {
            Accion(continuar, nav, ui.CloseMenu),
            Accion(controls, nav, () => ui.OpenMenu("controles")),
            Accion(restart, nav, ui.RestartGame),
            Accion(volver, nav, ui.ReturnToMainMenu),
            Accion(sound, nav, ui.ToggleMute)
        };

        CanvasGroup controlesCanvas = Grupo("Controles", canvas, 0);
        // With KeyCode.None this menu has no key of its own; it opens only through the controls
        // button, whose OpenMenu("controles") must match this menuName.
        GameUIManager.GameMenu controles = Menu("controles", controlesCanvas, KeyCode.None, ui, cursor);
        Navigable back = Boton("back", controlesCanvas.transform, null);
        controles.activeButton = back;
        controles.buttons = new[] { Accion(back, nav, ui.CloseMenu) };

        ui.menus = new[] { pausa, controles };
        // Unlike the title's, the level's black screen starts fully transparent and
        // non-interactable.
        ui.blackScreen = Grupo("BlackScreen", canvas, 0);
    }

    /// <summary>
    /// The components are added through the GameObject constructor; the parent is set before the
    /// local position is zeroed, so each object starts at its parent's origin, or at the world
    /// origin when parent is null.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    /// <summary>
    /// alpha alone decides input: alpha 0 leaves the group non-interactable and letting raycasts
    /// through, and any alpha above 0 makes it interactable and blocking.
    /// </summary>
    static CanvasGroup Grupo(string name, Transform parent, float alpha)
    {
        var group = Obj(name, parent, typeof(RectTransform)).AddComponent<CanvasGroup>();
        group.alpha = alpha;
        group.interactable = group.blocksRaycasts = alpha > 0;
        return group;
    }

    /// <summary>A button with its highlight graphic; a null action leaves it to GameUIManager.</summary>
    static Navigable Boton(string name, Transform parent, UnityAction action)
    {
        GameObject go = Obj(name, parent, typeof(RectTransform), typeof(Image), typeof(Button));
        if (action != null)
            go.GetComponent<Button>().onClick.AddListener(action);
        // The Navigable's name and its highlight Image, a child object named "highlight", are set
        // here.
        var navigable = go.AddComponent<Navigable>();
        navigable.buttonName = name;
        navigable.highlightGraphic = Obj("highlight", go.transform, typeof(RectTransform)).AddComponent<Image>();
        return navigable;
    }

    /// <summary>
    /// For a, b, c this sets a.down = b, b.up = a, b.down = c and c.up = b; with fewer than two
    /// buttons the loop does not run.
    /// </summary>
    static void Enlazar(params Navigable[] botones)
    {
        for (int i = 1; i < botones.Length; i++)
        {
            botones[i - 1].down = botones[i];
            botones[i].up = botones[i - 1];
        }
    }

    /// <summary>
    /// Each scene build makes its own EventSystem and NavigationSystem, and the four interface
    /// sounds share one AudioSource.
    /// </summary>
    static NavigationSystem Navegacion()
    {
        Obj("EventSystem").AddComponent<EventSystem>();
        GameObject go = Obj("NavigationSystem");
        var nav = go.AddComponent<NavigationSystem>();
        nav.audioSource = go.AddComponent<AudioSource>();
        nav.highlightSoundEffect = Clip("highlight", 0.2f);
        nav.selectSoundEffect = Clip("select", 0.3f);
        nav.openMenuSoundEffect = Clip("openMenu", 0.4f);
        nav.closeMenuSoundEffect = Clip("closeMenu", 0.4f);
        return nav;
    }

    /// <summary>
    /// Both menus share these values: a 0.6 black-screen background, 0.3 s fades and no animators
    /// until a caller replaces the empty array, as the pause menu does.
    /// </summary>
    static GameUIManager.GameMenu Menu(string name, CanvasGroup canvas, KeyCode key, GameUIManager ui, CursorManager cursor)
    {
        var menu = new GameUIManager.GameMenu
        {
            menuName = name,
            menuCanvas = canvas,
            toggleMenuKey = key,
            animators = new RectTransformAnimator[0],
            blackScreenBackground = 0.6f,
            fadeDuration = 0.3f,
            openMenuEvent = new UnityEvent(),
            closeMenuEvent = new UnityEvent()
        };
        menu.openMenuEvent.AddListener(ui.PauseGame);
        menu.openMenuEvent.AddListener(() => cursor.ShowCursor = true);
        menu.closeMenuEvent.AddListener(ui.ContinueGame);
        menu.closeMenuEvent.AddListener(() => cursor.ShowCursor = false);
        return menu;
    }

    /// <summary>
    /// GameButton is matched to its Button component, and the event runs the action and then the
    /// select sound.
    /// </summary>
    static GameUIManager.GameMenu.GameButton Accion(Navigable boton, NavigationSystem nav, UnityAction action)
    {
        var evento = new UnityEvent();
        evento.AddListener(action);
        evento.AddListener(nav.PlaySelectedSFX);
        return new GameUIManager.GameMenu.GameButton { button = boton.GetComponent<Button>(), action = evento };
    }

    /// <summary>
    /// The fade arrays are set empty rather than left null, and the constructor's last argument is
    /// null.
    /// </summary>
    static RectTransformAnimator.AnimationClip ClipUI(string name, Vector2 position, Vector2 size, float duration, Ease easing)
    {
        return new RectTransformAnimator.AnimationClip(position, size, duration, null)
        {
            name = name,
            easing = easing,
            fadeIN = new RectTransformAnimator.AnimationClip.Fade[0],
            fadeOUT = new RectTransformAnimator.AnimationClip.Fade[0]
        };
    }

    /// <summary>
    /// The firing point is a child at the owner's origin, and AlDisparar starts with no listeners,
    /// so callers add their own.
    /// </summary>
    static Disparo Tirador(GameObject owner, GameObject proyectil)
    {
        var disparo = owner.AddComponent<Disparo>();
        disparo.puntoDeDisparo = Obj("PuntoDeDisparo", owner.transform).transform;
        disparo.proyectilPrefab = proyectil;
        disparo.AlDisparar = new UnityEvent();
        return disparo;
    }

    /// <summary>
    /// The three clips are named name + 1, 2, 3 at 0.3 s each; pitch is picked between 0.9 and 1.1
    /// and volume between 0.5 and 1.
    /// </summary>
    static AudioClipManager Sonidos(GameObject owner, string name)
    {
        var sonidos = owner.AddComponent<AudioClipManager>();
        sonidos.source = owner.AddComponent<AudioSource>();
        sonidos.clips = new[] { Clip(name + "1", 0.3f), Clip(name + "2", 0.3f), Clip(name + "3", 0.3f) };
        sonidos.randomPitch = sonidos.randomVolume = true;
        sonidos.pitch = new Vector2(0.9f, 1.1f);
        sonidos.volume = new Vector2(0.5f, 1f);
        sonidos.instantiateSources = true;
        return sonidos;
    }

    /// <summary>
    /// The box is centred on the object; trigger true makes it an overlap area instead of a solid
    /// body.
    /// </summary>
    static void Collider(GameObject go, float width, float height, bool trigger)
    {
        var collider = go.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(width, height);
        collider.isTrigger = trigger;
    }

    static TMP_Text Texto(string name, Transform parent) => Obj(name, parent, typeof(RectTransform)).AddComponent<TextMeshProUGUI>();

    /// <summary>
    /// The sample count is the seconds times 44100, truncated to int: 30 s gives 1,323,000 samples
    /// in one channel, not streamed.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    /// <summary>Sets a serialized field, private ones included, as the inspector does.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
