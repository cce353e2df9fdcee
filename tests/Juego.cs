using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh world with the example's scenes, and drives the host's frames,
/// keys, axes and clicks.
/// </summary>
public abstract class Juego
{
    protected EnemySpawner spawner;

    protected Juego()
    {
        Host.Reset();
        Escenas.Registrar();
    }

    protected static void Esperar(float segundos)
    {
        for (int i = 0; i < Math.Round(segundos * 60); i++)
            Host.Frame(1f / 60f);
    }

    protected static void Pulsar(KeyCode key)
    {
        Host.PressKey(key);
        Host.Frame(1f / 60f);
    }

    protected static GameObject Objeto(string name) => Host.Live().Find(g => g.name == name);
    protected static T Buscar<T>(string name) => Objeto(name).GetComponent<T>();

    /// <summary>The level; without waves its spawner is off, so only the test's enemies come.</summary>
    protected void Nivel(bool oleadas = false)
    {
        Host.Load(Escenas.Nivel);
        spawner = Buscar<EnemySpawner>("EnemySpawner");
        spawner.gameObject.SetActive(oleadas);
        Host.Frame(1f / 60f);
    }

    /// <summary>An enemy from the level's prefab, aimed at the bubble as the spawner does.</summary>
    protected MovimientoEnemigo Enemigo(float x, float velocidad = 150, float frecuencia = 1f)
    {
        var enemigo = UnityEngine.Object.Instantiate(spawner.enemigoPrefab, new Vector3(x, 0), Quaternion.identity).GetComponent<MovimientoEnemigo>();
        enemigo.velocidad = velocidad;
        enemigo.frecuenciaDisparo = frecuencia;
        enemigo.SetTarget(Objeto("Burbuja").transform);
        return enemigo;
    }
}
