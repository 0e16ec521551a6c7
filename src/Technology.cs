using UnityEngine;

[CreateAssetMenu(fileName = "Technology", menuName = "Custom/Technology")]
public class Technology : ScriptableObject
{
    public int cost = 1;

    // The technology of that name among the GameManager's technologies
    public static Technology ByName(string name)
    {
        foreach (Technology technology in GameManager.instance.technologies)
        {
            if (technology.name == name) return technology;
        }
        return null;
    }
}
