/*
 * A networked coin that spins about its Y axis. When it touches a Player-tagged object by trigger
 * or collision, it credits that ship with coinValue and removes itself.
 */
using Fusion;
using UnityEngine;
using UnityEngine.UI; 


public class Coin : NetworkBehaviour
{
    public int coinValue = 1; 
    public float rotationSpeed = 100f; 

    private void Update()
    {
          float newYRotation = transform.rotation.eulerAngles.y + rotationSpeed * Time.deltaTime;
        // X and Z are reset to 0 each frame. At rotationSpeed 100 and 60 frames per second, the
        // coin turns about 1.7 degrees a frame.
        Quaternion newRotation = Quaternion.Euler(0, newYRotation, 0);

     
        GetComponent<NetworkTransform>().Teleport(transform.position, newRotation);
    }

    private void OnTriggerEnter(Collider other)
    {
       
        if (other.CompareTag("Player"))
        {
            SpaceshipController player = other.GetComponent<SpaceshipController>();
            if (player != null)
            {
                player.AddCoins(coinValue); 
            }

            // The coin is removed even when the Player-tagged object has no SpaceshipController,
            // so no coins are credited in that case.
            Runner.Despawn(Object); 
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
     
        if (collision.collider.CompareTag("Player"))
        {
            SpaceshipController player = collision.collider.GetComponent<SpaceshipController>();
            if (player != null)
            {
                player.AddCoins(coinValue); 
            }

            Runner.Despawn(Object);
        }
    }
}
