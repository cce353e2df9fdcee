/*
 * Runs each feature of the game once, as a player would, from the title screen and loading through
 * navigation, music, sounds, cursor, movement, waves, enemies, barrier, health, countdown and
 * result screens to the in-game menus and the pause title's animation. Timed checks sit on both
 * sides of a transition: one before it can have ended, one after it has.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test for each job of the game.</summary>
public class TrabajosTests : Juego
{
    [Fact]
    public void Titulo_funde_desde_negro_muestra_los_botones_abre_submenus_y_sale()
    {
        Host.Load(Escenas.Titulo);
        // Half a second in, the black cover is still opaque; by five seconds it has faded out and
        // every main button has grown to full scale.
        Esperar(0.5f);
        Assert.Equal(1f, Buscar<CanvasGroup>("BlackScreen").alpha);
        Esperar(4.5f);
        Assert.Equal(0f, Buscar<CanvasGroup>("BlackScreen").alpha);
        foreach (string boton in new[] { "play", "credits", "about", "quit" })
            Assert.Equal(1f, Objeto(boton).transform.localScale.x, 3);

        foreach (string submenu in new[] { "CreditsMenu", "AboutMenu" })
        {
            // Host.Click returns whether the named button was clicked; each submenu swaps with the
            // main menu within 1.2 s, and back swaps them again.
            Assert.True(Host.Click(submenu == "CreditsMenu" ? "credits" : "about"));
            Esperar(1.2f);
            Assert.Equal(0f, Buscar<CanvasGroup>("MainMenu").alpha);
            Assert.Equal(1f, Buscar<CanvasGroup>(submenu).alpha);
            Assert.True(Host.Click("back"));
            Esperar(1.2f);
            Assert.Equal(1f, Buscar<CanvasGroup>("MainMenu").alpha);
            Assert.Equal(0f, Buscar<CanvasGroup>(submenu).alpha);
        }

        // Quitting is observed through the host's quit flag.
        Assert.True(Host.Click("quit"));
        Assert.True(Host.quit);
    }

    [Fact]
    public void Empezar_llena_la_barra_funde_a_negro_carga_el_nivel_y_cambia_la_musica()
    {
        Host.Load(Escenas.Titulo);
        // Four seconds lets the title finish its intro before play is clicked.
        Esperar(4);
        var negro = Buscar<CanvasGroup>("BlackScreen");
        Host.Click("play");
        Esperar(1.2f);
        Assert.Equal(1f, Buscar<CanvasGroup>("LoadingScreen").alpha);
        // 1.2 s after the click the loading screen is shown and its bar is neither empty nor full,
        // so it is still filling.
        Assert.InRange(Buscar<Image>("LoadingBar").fillAmount, 0.05f, 0.95f);
        // Steps one frame at a time until the scene changes, so the black screen is checked at the
        // moment of loading and must already be opaque.
        while (Host.scene == Escenas.Titulo)
            Esperar(1f / 60f);
        Assert.Equal(1f, negro.alpha, 2);

        MusicManager musica = MusicManager.instance;
        // The level starts the gameplay track on the main source and brings its volume to 0.25
        // within four seconds.
        Assert.Same(musica.gameplayMusic, musica.musicSource.clip);
        Esperar(4);
        Assert.Equal(0.25f, musica.musicSource.volume, 2);
    }

    [Fact]
    public void La_navegacion_por_ejes_mueve_repite_pulsa_y_elige_el_boton_del_submenu()
    {
        Host.Load(Escenas.Titulo);
        Esperar(4.5f);
        NavigationSystem nav = NavigationSystem.instance;
        // After the title's intro, play is the selected button.
        Assert.Equal("play", nav.activeButton.buttonName);

        Host.SetAxis("Vertical", -1);
        // One push down moves to credits at once, plays the highlight sound and turns on the
        // button's first child image.
        Esperar(0.1f);
        Assert.Equal("credits", nav.activeButton.buttonName);
        Assert.Same(nav.highlightSoundEffect, nav.audioSource.clip);
        Assert.True(Buscar<Image>("credits").transform.GetChild(0).GetComponent<Image>().enabled);
        // Held, it does not repeat within 0.45 s of the push, but by one second a repeat has moved
        // it on to quit.
        Esperar(0.35f);
        Assert.Equal("credits", nav.activeButton.buttonName);
        Esperar(0.55f);
        Assert.Equal("quit", nav.activeButton.buttonName);
        // Switched off and on while a press runs, it still takes the next press.
        nav.gameObject.SetActive(false);
        Esperar(0.1f);
        nav.gameObject.SetActive(true);

        // Releasing and then pushing up is a new press, which lands on about.
        Host.SetAxis("Vertical", 0);
        Esperar(0.1f);
        Host.SetAxis("Vertical", 1);
        Esperar(0.1f);
        Host.SetAxis("Vertical", 0);
        Assert.Equal("about", nav.activeButton.buttonName);
        // Return plays the select sound; within 0.6 s the about submenu is open, its back button
        // is selected and the open-menu sound has replaced the select sound.
        Pulsar(KeyCode.Return);
        Assert.Same(nav.selectSoundEffect, nav.audioSource.clip);
        Esperar(0.6f);
        Assert.Equal("back", nav.activeButton.buttonName);
        Assert.Same(Objeto("AboutMenu").transform, nav.activeButton.transform.parent);
        Assert.Same(nav.openMenuSoundEffect, nav.audioSource.clip);
    }

    [Fact]
    public void La_musica_cruza_pistas_silencia_ambas_fuentes_y_suaviza_el_volumen()
    {
        Host.Load(Escenas.Titulo);
        // After five seconds on the title the menu track plays on the auxiliary source at 0.75
        // volume.
        Esperar(5);
        MusicManager musica = MusicManager.instance;
        Assert.Same(musica.menuMusic, musica.musicSourceAux.clip);
        Assert.True(musica.musicSourceAux.isPlaying);
        Assert.Equal(0.75f, musica.musicSourceAux.volume, 2);

        // Mute acts on both sources at once and swaps the button's sprite; a second click undoes
        // both.
        Host.Click("mute");
        Esperar(0.1f);
        Assert.True(musica.musicSource.mute && musica.musicSourceAux.mute);
        Assert.Same(Buscar<SwitchSoundIcon>("mute").muteIcon, Buscar<Image>("mute").sprite);
        Host.Click("mute");
        Esperar(0.1f);
        Assert.False(musica.musicSource.mute || musica.musicSourceAux.mute);
        Assert.Same(Buscar<SwitchSoundIcon>("mute").unmuteIcon, Buscar<Image>("mute").sprite);

        // Half a second into the crossfade the old source is partway down; after 1.1 s the fight
        // track is on the main source at 0.75 and the old one is silent.
        MusicManager.PlayFightMusic();
        Esperar(0.5f);
        Assert.InRange(musica.musicSourceAux.volume, 0.05f, 0.7f);
        Esperar(0.6f);
        Assert.Same(musica.fightMusic, musica.musicSource.clip);
        Assert.Equal(0f, musica.musicSourceAux.volume, 3);
        Assert.Equal(0.75f, musica.musicSource.volume, 2);
        // The next track goes to the other source, so the two sources take turns.
        MusicManager.PlayVictoryMusic();
        Esperar(1.1f);
        Assert.Same(musica.victoryMusic, musica.musicSourceAux.clip);

        // SetVolume changes the playing source's volume, checked after five seconds once it has
        // settled at 0.2.
        MusicManager.SetVolume(0.2f);
        Esperar(5);
        Assert.Equal(0.2f, musica.musicSourceAux.volume, 2);
    }

    [Fact]
    public void Un_disparo_suena_y_uno_mas_mientras_suena_va_a_una_fuente_temporal()
    {
        Nivel();
        var sonidos = Buscar<AudioClipManager>("Player");
        // A shot plays one of the player's clips on its own source with a pitch between 0.9 and
        // 1.1.
        Pulsar(KeyCode.Space);
        Assert.True(sonidos.source.isPlaying);
        Assert.Contains(sonidos.source.clip, sonidos.clips);
        Assert.InRange(sonidos.source.pitch, 0.9f, 1.1f);

        // A second shot while the first still sounds goes to a new TempAudioSource object, which
        // is gone within half a second.
        Pulsar(KeyCode.Space);
        AudioSource temporal = Buscar<AudioSource>("TempAudioSource");
        Assert.True(temporal.isPlaying);
        Esperar(0.5f);
        Assert.Null(Objeto("TempAudioSource"));
    }

    [Fact]
    public void El_cursor_se_oculta_al_jugar_se_muestra_en_menus_y_sobrevive_a_las_cargas()
    {
        // In play the cursor is hidden and locked; the pause menu shows and frees it, and closing
        // the menu hides it again.
        Nivel();
        Assert.False(Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Pulsar(KeyCode.Escape);
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Pulsar(KeyCode.Escape);
        Assert.False(Cursor.visible);

        CursorManager primero = CursorManager.instance;
        // Reloading the level must leave a single CursorManager, the same one as before.
        SceneManager.LoadScene(Escenas.Nivel);
        Esperar(0.1f);
        Assert.Single(Host.Live(), g => g.GetComponent<CursorManager>() != null);
        Assert.Same(primero, CursorManager.instance);
    }

    [Fact]
    public void El_jugador_se_mueve_se_gira_y_ataca_lo_que_dura_el_estado()
    {
        Nivel();
        GameObject player = Objeto("Player");
        var movimiento = player.GetComponent<Movimiento2D>();
        // Half a second left (30 frames) moves the player about half a unit; facing left flips the
        // sprite's x scale to -1.
        Host.SetAxis("Horizontal", -1);
        Esperar(0.5f);
        Host.SetAxis("Horizontal", 0);
        Esperar(0.1f);
        Assert.Equal(-0.5f, player.transform.position.x, 1);
        Assert.False(movimiento.mirandoDerecha);
        Assert.Equal(-1f, movimiento.sprite.localScale.x);

        var animador = player.GetComponent<Animator>();
        // The attack flag lasts the attack state: still set 0.4 s after the key, cleared by 0.55
        // s, with the animator back in playerIdle.
        Pulsar(KeyCode.Space);
        Esperar(0.4f);
        Assert.True(animador.GetBool("atacando"));
        Esperar(0.15f);
        Assert.False(animador.GetBool("atacando"));
        Assert.Equal("playerIdle", animador.currentState);
    }

    [Fact]
    public void El_jugador_dispara_hacia_donde_mira_y_su_disparo_hiere_a_un_enemigo_una_vez()
    {
        Nivel();
        MovimientoEnemigo enemigo = Enemigo(6, velocidad: 0, frecuencia: 100);
        Pulsar(KeyCode.Space);
        GameObject disparo = Objeto("Proyectil(Clone)");
        // Facing right, the shot flies at +10 on x.
        Assert.Equal(10f, disparo.GetComponent<Rigidbody2D>().linearVelocity.x);
        Esperar(0.5f);
        // Within half a second the shot has hit and been destroyed (a destroyed object tests
        // false), taking 5 from the enemy's 100.
        Assert.False(disparo);
        Assert.Equal(95, enemigo.health);

        // One frame pushing left turns the player, and the next shot flies at -10.
        Host.SetAxis("Horizontal", -1);
        Host.Frame(1f / 60f);
        Host.SetAxis("Horizontal", 0);
        Pulsar(KeyCode.Space);
        Assert.Equal(-10f, Objeto("Proyectil(Clone)").GetComponent<Rigidbody2D>().linearVelocity.x);
    }

    [Fact]
    public void Las_oleadas_llegan_cada_intervalo_mas_fuertes_y_apuntan_a_la_burbuja()
    {
        Nivel(oleadas: true);
        // The first wave comes as soon as the level runs: one enemy with 50 health, speed 100,
        // damage 1, frequency 2, aimed at the bubble.
        MovimientoEnemigo primero = MovimientoEnemigo.instances.Single();
        Assert.Equal((50, 100f, 1, 2f), (primero.health, primero.velocidad, primero.disparo.damageAmount, primero.frecuenciaDisparo));
        Assert.Same(Objeto("Burbuja").transform, primero.objetivo);

        // The next wave is due at about four seconds: no 75-health enemy at 3.9 s, one at 4.1 s
        // with speed 112.5, damage 3 and frequency 1.625.
        Esperar(3.9f);
        Assert.DoesNotContain(MovimientoEnemigo.instances, e => e.health == 75);
        Esperar(0.2f);
        MovimientoEnemigo segundaOleada = MovimientoEnemigo.instances.Single(e => e.health == 75);
        Assert.Equal((112.5f, 3, 1.625f), (segundaOleada.velocidad, segundaOleada.disparo.damageAmount, segundaOleada.frecuenciaDisparo));
        Assert.Same(Objeto("Burbuja").transform, segundaOleada.objetivo);
    }

    [Fact]
    public void Un_enemigo_camina_se_para_en_su_rango_dispara_y_muere_sin_vida()
    {
        Nivel();
        var vida = Buscar<VidaPersonaje>("Burbuja");
        // At the default speed of 150 the enemy walks in from x = 20, stops between 8.4 and 11.6
        // and then stays put.
        MovimientoEnemigo enemigo = Enemigo(20, frecuencia: 0.5f);
        enemigo.disparo.damageAmount = 1;
        Esperar(5);
        float x = enemigo.transform.position.x;
        Assert.InRange(x, 8.4f, 11.6f);
        Esperar(2);
        Assert.Equal(x, enemigo.transform.position.x);
        int antes = vida.vidaActual;
        // With frequency 0.5 and damage 1, two seconds take 3 to 5 points from the bubble.
        Esperar(2);
        Assert.InRange(antes - vida.vidaActual, 3, 5);

        // Damage comes off 100; at 0 the enemy is destroyed by the next frame and leaves
        // MovimientoEnemigo.instances.
        enemigo.TakeDamage(40);
        Assert.Equal(60, enemigo.health);
        enemigo.TakeDamage(60);
        Host.Frame(1f / 60f);
        Assert.False(enemigo);
        Assert.DoesNotContain(enemigo, MovimientoEnemigo.instances);
    }

    [Fact]
    public void La_barrera_sale_solo_con_el_jugador_en_el_boton_y_para_los_disparos()
    {
        Nivel();
        // The barrier starts off and shows only while the player stands on the button, reached by
        // walking left for 1.2 s.
        GameObject barrera = Buscar<BotonActivador>("Boton").barraProtectora;
        Assert.False(barrera.activeSelf);
        Host.SetAxis("Horizontal", -1);
        Esperar(1.2f);
        Host.SetAxis("Horizontal", 0);
        Assert.True(barrera.activeSelf);

        var vida = Buscar<VidaPersonaje>("Burbuja");
        // An enemy on that side fires for three seconds without reaching the bubble.
        MovimientoEnemigo enemigo = Enemigo(-8, velocidad: 0, frecuencia: 0.5f);
        Esperar(3);
        Assert.Equal(100, vida.vidaActual);

        // Walking off the button hides the barrier, and the same enemy's shots then reach the
        // bubble.
        Host.SetAxis("Horizontal", 1);
        Esperar(1);
        Host.SetAxis("Horizontal", 0);
        Assert.False(barrera.activeSelf);
        Esperar(2);
        Assert.True(vida.vidaActual < 100);
    }

    [Fact]
    public void Los_disparos_enemigos_bajan_la_vida_de_la_burbuja_y_a_cero_empieza_la_derrota()
    {
        Nivel();
        var vida = Buscar<VidaPersonaje>("Burbuja");
        // With frequency 1 and damage 30 the first hit lands within 1.2 s, and the health slider
        // follows the value.
        MovimientoEnemigo enemigo = Enemigo(8, velocidad: 0, frecuencia: 1);
        enemigo.disparo.damageAmount = 30;
        Esperar(1.2f);
        Assert.Equal(70, vida.vidaActual);
        Assert.Equal(70, vida.barraDeVida.value);
        // Further hits would take health below zero, yet it stops at 0, where the defeat screen
        // becomes interactable and victory does not.
        Esperar(3);
        Assert.Equal(0, vida.vidaActual);
        Assert.True(ResultadoDeJuego.instance.pantallaDerrota.interactable);
        Assert.False(ResultadoDeJuego.instance.pantallaVictoria.interactable);
    }

    [Fact]
    public void La_cuenta_atras_baja_en_pantalla_y_a_cero_empieza_la_victoria()
    {
        Nivel();
        Esperar(1);
        // One second in, the on-screen counter reads 29.
        Assert.Equal("29", Buscar<TMP_Text>("TextoContador").text);
        // With 0.5 s left, time runs out within 0.6 s; the value is held at 0 and the victory
        // screen becomes interactable.
        ContadorVictoria.instance.tiempoRestante = 0.5f;
        Esperar(0.6f);
        Assert.True(ContadorVictoria.instance.juegoTerminado);
        Assert.Equal(0, ContadorVictoria.instance.tiempoRestante);
        Assert.True(ResultadoDeJuego.instance.pantallaVictoria.interactable);
    }

    [Fact]
    public void El_resultado_bloquea_los_menus_se_muestra_pausa_cuenta_y_vuelve_al_titulo()
    {
        Nivel();
        // Starting a victory result locks the game menus, so Escape opens none.
        ResultadoDeJuego.instance.IniciarResultado(true);
        Pulsar(KeyCode.Escape);
        Assert.Equal("none", GameUIManager.instance.CurrentMenu);
        Esperar(1.1f);
        // The result fades in within 1.1 s and stops time; its countdown text is a child of the
        // victory screen.
        Assert.Equal(1f, ResultadoDeJuego.instance.pantallaVictoria.alpha);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Regresando al menu en 2...", ResultadoDeJuego.instance.contadorMenuTexto.text);
        Assert.Same(ResultadoDeJuego.instance.pantallaVictoria.transform, ResultadoDeJuego.instance.contadorMenuTexto.transform.parent);
        // The countdown runs on with time stopped, returns to the title within 2.7 s more and sets
        // the time scale back to 1.
        Esperar(2.7f);
        Assert.Equal(Escenas.Titulo, Host.scene);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Los_menus_del_juego_abren_apilan_restauran_pausan_y_vuelven_al_titulo()
    {
        Nivel();
        GameUIManager ui = GameUIManager.instance;
        Pulsar(KeyCode.Escape);
        // Escape opens pausa within a second: its panel is opaque, the black screen dims to 0.6
        // and time stops.
        Esperar(1);
        Assert.Equal("pausa", ui.CurrentMenu);
        Assert.Equal(1f, Buscar<CanvasGroup>("Pausa").alpha);
        Assert.Equal(0.6f, ui.blackScreen.alpha, 2);
        Assert.Equal(0f, Time.timeScale);

        // controls pushes controles over pausa and hides it; back pops it and shows pausa again.
        Host.Click("controls");
        Esperar(1);
        Assert.Equal(("controles", 1), (ui.CurrentMenu, ui.menuStackCount));
        Assert.Equal(0f, Buscar<CanvasGroup>("Pausa").alpha);
        Host.Click("back");
        Esperar(1);
        Assert.Equal(("pausa", 0), (ui.CurrentMenu, ui.menuStackCount));
        Assert.Equal(1f, Buscar<CanvasGroup>("Pausa").alpha);

        // A second Escape closes the pause, clears the dimming and restores time.
        Pulsar(KeyCode.Escape);
        Esperar(1);
        Assert.Equal("none", ui.CurrentMenu);
        Assert.Equal((0f, 1f), (ui.blackScreen.alpha, Time.timeScale));

        Pulsar(KeyCode.Escape);
        // menu in the pause goes back to the title with the time scale reset to 1.
        Host.Click("menu");
        Esperar(1);
        Assert.Equal(Escenas.Titulo, Host.scene);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void El_titulo_de_la_pausa_encadena_sus_clips_al_abrir_se_oculta_al_cerrar_y_guarda_clips()
    {
        Nivel();
        var titulo = Buscar<RectTransform>("Titulo");
        // Opening the pause chains the title's clips: 0.2 s in it is on its way (y between 100 and
        // 299), and it settles at y 150 with width 420.
        Pulsar(KeyCode.Escape);
        Esperar(0.2f);
        Assert.InRange(titulo.anchoredPosition.y, 100f, 299f);
        Esperar(1.5f);
        Assert.Equal(150f, titulo.anchoredPosition.y, 2);
        Assert.Equal(420f, titulo.sizeDelta.x, 2);
        // Closing moves it back to y 300.
        Pulsar(KeyCode.Escape);
        Esperar(0.5f);
        Assert.Equal(300f, titulo.anchoredPosition.y, 2);

        var animador = titulo.GetComponent<RectTransformAnimator>();
        titulo.anchoredPosition = new Vector2(5, 6);
        // SaveToClip appends a clip holding the current anchored position and size.
        animador.SaveToClip();
        Assert.Equal(new Vector2(5, 6), animador.clips.Last().anchorPosition);
        Assert.Equal(titulo.sizeDelta, animador.clips.Last().sizeDelta);
    }
}
