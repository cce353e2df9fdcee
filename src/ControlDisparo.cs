/*
 * Fires disparo on each Space press and copies movimiento's facing flag into it every frame.
 */
using UnityEngine;

public class ControlDisparo : MonoBehaviour
{
    public Movimiento2D movimiento;
    public Disparo disparo;

    void Update()
    {
        if (movimiento == null || disparo == null) return;

        if (Input.GetKeyDown(KeyCode.Space))
        {
            disparo.Disparar();
        }
        disparo.mirandoDerecha = movimiento.mirandoDerecha;
    }
}
