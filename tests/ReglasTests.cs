/*
 * Checks the edge rules the game's features rest on: the menu stack and its lock, restart from
 * pause, music requests during a crossfade, round-robin effects, which side a shot hits, enemy
 * range and timing, a defeat and a victory together, navigation thresholds and links, and missing
 * or zero-length animation clips.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Fade = RectTransformAnimator.AnimationClip.Fade;

/// <summary>The rules that the jobs rest on.</summary>
public class ReglasTests : Juego
{
    [Fact]
    public void La_pila_de_menus_no_duplica_restaura_al_cerrar_y_el_bloqueo_para_todo()
    {
        Nivel();
        GameUIManager ui = GameUIManager.instance;
        Pulsar(KeyCode.Escape);
        ui.OpenMenu("CONTROLES");
        Pulsar(KeyCode.Escape);
        ui.OpenMenu("controles");
        ui.OpenMenu("ninguno");
        Host.Frame(1f / 60f);
        // However the opens, Escape and the unknown name run, the stack must end with controles
        // shown over a single pausa entry, so nothing is pushed twice.
        Assert.Equal(("controles", 1), (ui.CurrentMenu, ui.menuStackCount));

        ui.CloseMenu();
        Host.Frame(1f / 60f);
        Assert.Equal(("pausa", 0), (ui.CurrentMenu, ui.menuStackCount));

        ui.OpenMenu("controles");
        // Once locked, every menu is closed and neither Escape nor OpenMenu brings one back.
        ui.LockGameUI();
        Pulsar(KeyCode.Escape);
        ui.OpenMenu("pausa");
        Host.Frame(1f / 60f);
        Assert.Equal(("none", 0), (ui.CurrentMenu, ui.menuStackCount));
    }

    [Fact]
    public void La_pausa_silencia_la_musica_y_reinicia_el_nivel_sin_pausa()
    {
        Host.Load(Escenas.Titulo);
        Esperar(4);
        Host.Click("play");
        Esperar(4);
        GameUIManager ui = GameUIManager.instance;
        Pulsar(KeyCode.Escape);
        Host.Click("sound");
        Assert.True(MusicManager.instance.IsMute);
        // Restart reloads the level while paused: a new GameUIManager replaces the old one and
        // time runs at scale 1 again.
        Host.Click("restart");
        Esperar(1);
        Assert.Equal(Escenas.Nivel, Host.scene);
        Assert.NotSame(ui, GameUIManager.instance);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Las_peticiones_durante_un_cruce_suenan_en_orden_y_la_pista_que_suena_se_rechaza()
    {
        Host.Load(Escenas.Titulo);
        Esperar(2);
        MusicManager musica = MusicManager.instance;
        AudioClip Activa() => MusicManager.ActiveSource == 0 ? musica.musicSource.clip : musica.musicSourceAux.clip;

        // The first request starts a crossfade; the two made while it runs wait in musicQueue in
        // request order.
        MusicManager.PlayGameplayMusic();
        MusicManager.PlayFightMusic();
        MusicManager.PlayVictoryMusic();
        Assert.Equal(new[] { musica.fightMusic, musica.victoryMusic }, musica.musicQueue);
        Assert.Same(musica.gameplayMusic, Activa());
        // Each crossfade takes about a second, so 1.05 s lets the next queued clip take over the
        // active source.
        Esperar(1.05f);
        Assert.Same(musica.fightMusic, Activa());
        Esperar(1.05f);
        Assert.Same(musica.victoryMusic, Activa());
        Esperar(1.05f);

        int fuente = MusicManager.ActiveSource;
        // Asking for the clip already playing is refused: the active source stays and nothing is
        // queued.
        MusicManager.ChangeSong(musica.victoryMusic);
        Assert.Equal(fuente, MusicManager.ActiveSource);
        Assert.Empty(musica.musicQueue);
    }

    [Fact]
    public void Los_efectos_rotan_en_orden_y_se_saltan_mientras_suenan_si_se_pide()
    {
        var go = new GameObject("sfx");
        var sonidos = go.AddComponent<AudioClipManager>();
        sonidos.source = go.AddComponent<AudioSource>();
        // Each clip lasts one second (44100 samples at 44100 Hz), so clip 0 still plays when the
        // skip is checked.
        sonidos.clips = new[] { 1, 2, 3 }.Select(i => AudioClip.Create("clip" + i, 44100, 1, 44100, false)).ToArray();
        sonidos.roundRobin = true;
        var orden = new List<AudioClip>();
        for (int i = 0; i < 4; i++)
        {
            sonidos.ReproducirClipAlAzar();
            orden.Add(sonidos.source.clip);
        }
        // Round-robin plays the clips in order and wraps: four calls give 0, 1, 2, 0.
        Assert.Equal(new[] { sonidos.clips[0], sonidos.clips[1], sonidos.clips[2], sonidos.clips[0] }, orden);

        sonidos.ignoreIfPlaying = true;
        // With ignoreIfPlaying the call does nothing while the source plays: the clip stays and no
        // TempAudioSource is made.
        sonidos.ReproducirClipAlAzar();
        Assert.Same(sonidos.clips[0], sonidos.source.clip);
        Assert.Null(Objeto("TempAudioSource"));
    }

    [Fact]
    public void Un_disparo_atraviesa_a_su_bando_y_hiere_una_sola_vez_al_otro()
    {
        Nivel();
        var vida = Buscar<VidaPersonaje>("Burbuja");
        Host.SetAxis("Horizontal", -1);
        Esperar(1.2f);
        Host.SetAxis("Horizontal", 0);
        MovimientoEnemigo a = Enemigo(-9), b = Enemigo(-9), enMedio = Enemigo(4, 0, 100), tirador = Enemigo(8, 0, 100);
        a.SetTarget(null);
        b.SetTarget(null);
        enMedio.SetTarget(null);
        tirador.disparo.damageAmount = 7;
        Pulsar(KeyCode.Space);
        Esperar(1.5f);
        // Health starts at 100 and a player shot takes 5, so 195 means one hit on one of the two
        // enemies stacked at -9; the shooter's bullet passes enMedio untouched and takes its 7
        // from the bubble.
        Assert.Equal(195, a.health + b.health);
        Assert.Equal(100, enMedio.health);
        Assert.Equal(93, vida.vidaActual);

        Host.SetAxis("Horizontal", 1);
        Host.Frame(1f / 60f);
        Host.SetAxis("Horizontal", 0);
        Pulsar(KeyCode.Space);
        Esperar(1.5f);
        // Facing right, the player's shot now hits enMedio (100 - 5 = 95), while the bubble stays
        // at 93.
        Assert.Equal(95, enMedio.health);
        Assert.Equal(93, vida.vidaActual);
    }

    [Fact]
    public void Un_enemigo_en_rango_dispara_un_paso_despues_y_uno_lejos_no_dispara()
    {
        Nivel();
        // At x = 30 the enemy is out of range and fires nothing in half a second, even at
        // frequency 0.1.
        Enemigo(30, velocidad: 0, frecuencia: 0.1f);
        Esperar(0.5f);
        Assert.Null(Objeto("Proyectil(Clone)"));
        Enemigo(5, velocidad: 0, frecuencia: 0.5f);
        Host.Frame(0.02f);
        // In range, the shot comes on the second step after the enemy is placed, not on the first.
        Assert.Null(Objeto("Proyectil(Clone)"));
        Host.Frame(0.02f);
        Assert.Single(Host.Live(), g => g.name == "Proyectil(Clone)");
        Esperar(0.3f);
        // 0.3 s later the 0.5 frequency has not yet allowed a second shot.
        Assert.Single(Host.Live(), g => g.name == "Proyectil(Clone)");
    }

    [Fact]
    public void Si_la_derrota_y_la_victoria_coinciden_solo_se_muestra_la_primera()
    {
        Nivel();
        var vida = Buscar<VidaPersonaje>("Burbuja");
        ContadorVictoria.instance.tiempoRestante = 0.001f;
        // The countdown and the bubble both reach zero in the same wait; the extra hit of 5 must
        // not push health under 0.
        vida.TakeDamage(100);
        vida.TakeDamage(5);
        Esperar(1.1f);
        Assert.True(ContadorVictoria.instance.juegoTerminado);
        Assert.Equal(0, vida.vidaActual);
        // Only the first result shows: defeat is opaque, victory hidden and not interactable.
        Assert.Equal((1f, 0f), (ResultadoDeJuego.instance.pantallaDerrota.alpha, ResultadoDeJuego.instance.pantallaVictoria.alpha));
        Assert.False(ResultadoDeJuego.instance.pantallaVictoria.interactable);
    }

    [Fact]
    public void La_navegacion_pide_pasar_el_umbral_sigue_enlaces_horizontales_y_un_cambio_de_eje_es_otra_pulsacion()
    {
        Host.Load(Escenas.Titulo);
        Esperar(4.5f);
        NavigationSystem nav = NavigationSystem.instance;
        Buscar<Navigable>("play").right = Buscar<Navigable>("quit");
        // -0.9 is not past the axis threshold, so play stays selected.
        Host.SetAxis("Vertical", -0.9f);
        Esperar(0.1f);
        Assert.Equal("play", nav.activeButton.buttonName);

        Host.SetAxis("Vertical", 0);
        // play's right link was set to quit above, and a horizontal push follows it.
        Host.SetAxis("Horizontal", 1);
        Esperar(0.1f);
        Assert.Equal("quit", nav.activeButton.buttonName);

        Host.SetAxis("Horizontal", 0);
        // Switching from the horizontal to the vertical axis counts as a new press, not as a held
        // repeat.
        Host.SetAxis("Vertical", 1);
        Esperar(0.1f);
        Host.SetAxis("Vertical", 0.95f);
        Esperar(0.1f);
        Assert.Equal("credits", nav.activeButton.buttonName);
    }

    [Fact]
    public void Un_clip_que_falta_y_uno_de_duracion_cero_siguen_sus_caminos()
    {
        var rect = new GameObject("animado", typeof(RectTransform)).transform as RectTransform;
        var fondo = new GameObject("fondo").AddComponent<CanvasGroup>();
        fondo.alpha = 0;
        var animador = rect.gameObject.AddComponent<RectTransformAnimator>();
        animador.clips.Add(new RectTransformAnimator.AnimationClip(new Vector2(3, 4), new Vector2(5, 6), 0, null)
        {
            name = "ya",
            fadeIN = new[] { new Fade { canvasGroup = fondo } },
            fadeOUT = new Fade[0]
        });

        bool hecho = false;
        // A name that matches no clip calls the callback at once.
        animador.Play("falta", () => hecho = true);
        Assert.True(hecho);
        hecho = false;
        // The clip object GetClip gives for that name takes another path: the callback is not
        // called.
        animador.Play(animador.GetClip("falta"), () => hecho = true);
        Assert.False(hecho);

        // A zero-length clip ends inside Play: position and size are set, its fade-in group is
        // made opaque and the callback runs before Play returns.
        animador.Play("ya", () => hecho = true);
        Assert.True(hecho);
        Assert.Equal((new Vector2(3, 4), new Vector2(5, 6)), (rect.anchoredPosition, rect.sizeDelta));
        Assert.Equal(1f, fondo.alpha);
    }
}
