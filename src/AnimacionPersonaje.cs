/*
 * Plays a 2D character's attack animation on Space and keeps Update from driving the Animator
 * until it ends. Update reads the horizontal axis each frame and starts ReproducirAtaque, which
 * raises the atacando flag and Animator bool, waits out the attack state's length, then clears
 * both. While atacando is set, Update starts no new attack and makes no Play call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimacionPersonaje : MonoBehaviour
{
    Animator animador;
    Rigidbody2D rb;
    float movimientoHorizontal;
    bool atacando = false;

    void Start()
    {
        animador = GetComponent<Animator>();
        rb = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        movimientoHorizontal = Input.GetAxisRaw("Horizontal");

        if (Input.GetKeyDown(KeyCode.Space) && !atacando)
        {
            StartCoroutine(ReproducirAtaque());
        }

        if (!atacando)
        {
            if (movimientoHorizontal != 0)
            {
                animador.Play("playerIdle");
            }
            else
            {
                animador.Play("playerIdle");
            }
        }
    }

    IEnumerator ReproducirAtaque()
    {
        atacando = true;
        animador.SetBool("atacando", true);

        // The animator enters the attack state on its next update, so its length is read a frame later.
        yield return null;
        float duracionAtaque = animador.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(duracionAtaque);

        animador.SetBool("atacando", false);
        atacando = false;
    }
}
