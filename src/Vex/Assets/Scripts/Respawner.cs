/*
 * When Collided runs, it resets each listed object, choosing the component to call by the object's
 * exact name.
 */
using UnityEngine;

public class Respawner : MonoBehaviour {

    public GameObject[] respawningObjects;

	/// <summary>
	/// Null entries are skipped. Any other name, including Unity's numbered copies such as
	/// "Quadrant (1)", falls to default and is not reset.
	/// </summary>
	public void Collided()
    {
        for (int i = 0; i < respawningObjects.Length; i++)
        {
            if (respawningObjects[i] != null)
                switch (respawningObjects[i].name)
                {
                    case "Falling Block":
                        // Falling Block calls Respawn; every other case calls HardRespawn.
                        respawningObjects[i].GetComponent<FallingBlock>().Respawn();
                        break;

                    case "Horizontal Saw":
                        respawningObjects[i].GetComponent<HorizontalAlternator>().HardRespawn();
                        break;

                    // These four names all share the VerticalAlternator reset.
                    case "Vertical Saw":
                        respawningObjects[i].GetComponent<VerticalAlternator>().HardRespawn();
                        break;

                    case "Vertical Cannon":
                        respawningObjects[i].GetComponent<VerticalAlternator>().HardRespawn();
                        break;

                    case "Vertical Block Blue":
                        respawningObjects[i].GetComponent<VerticalAlternator>().HardRespawn();
                        break;

                    case "Vertical Block Red":
                        respawningObjects[i].GetComponent<VerticalAlternator>().HardRespawn();
                        break;

                    // These three names reset to their starting rotation through
                    // Quadrant.HardRespawn.
                    case "Quadrant":
                        respawningObjects[i].GetComponent<Quadrant>().HardRespawn();
                        break;

                    case "Pole Quadrant":
                        respawningObjects[i].GetComponent<Quadrant>().HardRespawn();
                        break;

                    case "Reaper":
                        respawningObjects[i].GetComponent<Quadrant>().HardRespawn();
                        break;

                    case "Buzzsaw":
                        // Buzzsaw has no Quadrant component of its own; it resets through a child
                        // named "Quadrant".
                        respawningObjects[i].transform.FindChild("Quadrant").GetComponent<Quadrant>().HardRespawn();
                        break;

                    default:
                        break;
                }
        }
    }
}
