/*
 * Starts a wave every tiempoPorHorda seconds until the countdown ends; each wave is its own
 * coroutine, so waves overlap. A wave spawns enemies one at a time at random spawn points, scales
 * count, health, damage, speed and fire interval by wave number, and targets each enemy at the
 * object tagged Burbuja.
 */
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawner : MonoBehaviour
{
    public int hordas = 5;
    int hordaActual = 1;

    public Transform[] spawnPoints;
    public ContadorVictoria contador;
    public GameObject enemigoPrefab;

    [MinMaxSlider(2, 7)]
    public Vector2Int enemigosPorHorda;

    [Header("Enemigo")]
    [MinMaxSlider(50, 150)]
    public Vector2Int vidaMinMax;
    [MinMaxSlider(1, 9)]
    public Vector2Int dañoMinMax;
    [MinMaxSlider(100, 150)]
    public Vector2 velMinMax;
    [MinMaxSlider(.5f, 2)]
    public Vector2 disparoMinMax;


    float tiempoPorHorda;
    // Start is called before the first frame update
    IEnumerator Start()
    {
        // With 30 seconds and 5 waves this is (30 − 10) / 5 = 4 seconds between waves; waves keep
        // starting past wave hordas until the countdown ends.
        tiempoPorHorda = (contador.tiempoRestante - 10) / hordas;
        
        int horda = 0;
        while (!contador.juegoTerminado)
        {
            horda++;
            StartCoroutine(SpawnEnemies(horda));
            yield return new WaitForSeconds(tiempoPorHorda);
        }
    }


    IEnumerator SpawnEnemies(int horda)
    {
        // InverseLerp clamps, so wave 1 maps to 0 and every wave from hordas onward maps to 1;
        // with 5 waves, wave 3 gives 0.5, and a range of (2, 7) gives 4.5, truncated to 4.
        int cantidadDeEnemigos = (int)Mathf.Lerp(enemigosPorHorda.x, enemigosPorHorda.y, Mathf.InverseLerp(1, hordas, horda));
        int health = (int)Mathf.Lerp(vidaMinMax.x, vidaMinMax.y, Mathf.InverseLerp(1, hordas, horda));
        int damage = (int)Mathf.Lerp(dañoMinMax.x, dañoMinMax.y, Mathf.InverseLerp(1, hordas, horda));
        float velocidad = Mathf.Lerp(velMinMax.x, velMinMax.y, Mathf.InverseLerp(1, hordas, horda));
        // Bounds are swapped, so the shot interval shrinks toward the min as waves advance.
        float frecuenciaDisparo = Mathf.Lerp(disparoMinMax.y, disparoMinMax.x, Mathf.InverseLerp(1, hordas, horda));

        print("spawning " + cantidadDeEnemigos + ", with: " + health + " health and " + damage + " damage");
        for (int i = 0; i < cantidadDeEnemigos; i++)
        {
            Transform spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)];
            // Integer Random.Range excludes its upper bound, so the horizontal offset is -2, -1, 0
            // or 1.
            var enemy = Instantiate(enemigoPrefab, spawnPoint.position + new Vector3(Random.Range(-2, 2), 0, 0), spawnPoint.rotation).GetComponent<MovimientoEnemigo>();

            enemy.health = health;
            enemy.velocidad = velocidad;
            enemy.disparo.damageAmount = damage;
            enemy.frecuenciaDisparo = frecuenciaDisparo;

            //Asignar a la burbuja sopenca como objetivo del enemigo
            var burbuja = GameObject.FindGameObjectWithTag("Burbuja");
            if (burbuja != null)
            {
                enemy.SetTarget(burbuja.transform);
            }
            else
            {
                Debug.LogWarning("Asignale el tag de Burbuja a la burbuja sopenca");
            }

            yield return new WaitForSeconds(Random.Range(1f, 5.5f));
        }
    }
}
