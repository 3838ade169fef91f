using UnityEngine;

public class PlayerWeapons : MonoBehaviour
{
    private string[] weapons = { "RPG", "Ring", "Shotgun" };
    private int currentWeapon = 0;

    // Update is called once per frame
    void Update()
    {
        // the number keys 1, 2 and 3 pick a weapon
        for (int i = 0; i < weapons.Length; i++)
        {
            // Only the frame a key goes down switches weapons; keys past 3 do nothing.
            if (Input.GetKeyDown((i + 1).ToString()))
            {
                currentWeapon = i;
            }
        }
    }

    public string getCurrentWeapon()
    {
        return weapons[currentWeapon];
    }
}
