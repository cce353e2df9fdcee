/*
 * Player character: Update reads the horizontal axis into direccionHorizontal and flips the sprite
 * when the direction changes. FixedUpdate turns that value into horizontal velocity and leaves
 * vertical velocity to physics.
 */
using NaughtyAttributes;
using UnityEngine;

public interface Personaje
{
    public bool IsEnemy();
}
public class Movimiento2D : MonoBehaviour, Personaje
{

    
    public bool IsEnemy()
    {
        return false;
    }

    [ProgressBar("Health", 100, EColor.Red)]
    public int health = 100;
    public float velocidad = 5f;

    public bool mirandoDerecha = true;
    public Transform sprite;

    Rigidbody2D rb;
    float direccionHorizontal;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        if (sprite == null)
        {
            Debug.LogError("Sprite no asignado en el inspector.");
        }
    }

    void Update()
    {
        direccionHorizontal = Input.GetAxisRaw("Horizontal");

        if (direccionHorizontal > 0 && !mirandoDerecha)
        {
            Girar();
        }
        else if (direccionHorizontal < 0 && mirandoDerecha)
        {
            Girar();
        }
    }

    void FixedUpdate()
    {
        rb.linearVelocity = new Vector2(direccionHorizontal * velocidad, rb.linearVelocity.y);
    }

    void Girar()
    {
        // Only the sprite child's scale is flipped; mirandoDerecha is the flag ControlDisparo
        // copies to choose the shot direction.
        mirandoDerecha = !mirandoDerecha;
        Vector3 escala = sprite.localScale;
        escala.x *= -1;
        sprite.localScale = escala;
    }
}
