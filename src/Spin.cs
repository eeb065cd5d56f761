using UnityEngine;

public class Spin : MonoBehaviour
{
    public float rotationSpeed = 100f;

    /// <summary>
    /// Rotates in degrees per second around Z. It uses scaled time, so it stops when timeScale is
    /// 0.
    /// </summary>
    void Update()
    {
        // Calcola la rotazione
        float rotation = rotationSpeed * Time.deltaTime;

        // Ruota l'oggetto sul suo asse Z (2D)
        transform.Rotate(0, 0, rotation);
    }
}
