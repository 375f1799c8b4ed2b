/*
 * Turns on one entry of prizes by index; for indices 0 and 1 it also writes the amount into that
 * entry's "Prize" Text child.
 */
using UnityEngine;
using UnityEngine.UI;

public class Prize : MonoBehaviour
{
    public int prize;
    public GameObject[] prizes;
    public int amount = 1;

	// Use this for initialization
	void Start ()
    {
        
    }

    public void SetPrize(int Prize = 0, int Amount = 1)
    {
        prize = Prize;
        amount = Amount;

        // Prize must be a valid index into prizes; entries turned on by earlier calls stay on.
        prizes[Prize].SetActive(true);
        if (prize < 2)
            prizes[prize].transform.FindChild("Prize").GetComponent<Text>().text = amount.ToString();
    }
}
