using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Drives one technology button: draws arrows to its prerequisites, becomes clickable once they are
/// researched, and asks for confirmation before researching.
/// </summary>
public class ResearchNodeHandler : MonoBehaviour
{
    //The list is needed for this node to know if it can be researched
    private bool start = false;
    public List<ResearchNodeHandler> previous;
    // Color that the nodes turn when they are researched
    [SerializeField]
    private Color researchedColor = new Color(68 / 255f, 198 / 255f, 176 / 255f);
    //The name of the research node. It gets used to identify different nodes.
    public string technologyName;
    //Technology is the class that is going to be used in the player to keep track of node
    private Technology technology;
    //Label of the Thechnology
    private TextMeshProUGUI label;
    // Bottom that represent the note in the viewport
    private Button button;
    //Color that the handler will paint the note to when researched
    private ColorBlock researchedColors;

    //List of arrows that link note
    private List<GameObject> arrows = new List<GameObject>();

    /// <summary>
    /// Needs a ResearchMenu among the parents for its arrowPrefab whenever previous is not empty.
    /// Awake subscribes to OnResearch before any Start runs.
    /// </summary>
    void Awake()
    {
        //Get the button component that is part of this tech node GameObject
        button = this.GetComponent<Button>();
        //If the list is empty then this node is a starting note
        if (previous.Count == 0)
            start = true;
        //Make the arrows that link this node to previous ones
        for(int i=0; i<previous.Count; i++){
            //Create a gameobject for this link
            GameObject arrow = GameObject.Instantiate(this.GetComponentInParent<ResearchMenu>().arrowPrefab, transform);
            //Calculate the distance between the nodes
            //The sprite will be scalled to match that
            float distance = Vector3.Distance(transform.position, previous[i].transform.position);
            RectTransform rectArrow = arrow.GetComponent<RectTransform>();
            // Arrow width is half the centre-to-centre distance, so nodes 200 apart give a
            // 100-wide arrow. The prefab's height is kept.
            rectArrow.sizeDelta = new Vector2(distance * 0.5f, rectArrow.sizeDelta.y);
            //Place the arrow halfway towards the previous node
            arrow.transform.localPosition = (previous[i].transform.position - transform.position) * 0.5f;
            //Calculate the angle at wich the arrow will look toward the node
            Vector3 diference = transform.position - previous[i].transform.position;
            // Angle of the vector from the previous node to this one. A previous node directly to
            // the left gives 0 degrees, and one directly below gives 90.
            float angle = Mathf.Atan2(diference.y, diference.x) * Mathf.Rad2Deg;
            //Rotate the arrow by the angle around the z axis in world space
            arrow.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            //Keep track of the created arrow
            arrows.Add(arrow);
        }
        //Define the researchedColors
        ColorBlock colors = button.colors;
        colors.normalColor = researchedColor;
        colors.selectedColor = researchedColor;
        colors.pressedColor = researchedColor;
        colors.highlightedColor = researchedColor;
        researchedColors = colors;
        //Get the label component that is part of this tech note Game Object
        label = GetComponentInChildren<TextMeshProUGUI>();
        //Get the technology object with the name provided
        technology = Technology.ByName(technologyName);
        //Add short lambda as callback to the button when clicked. This is where the open the permision menu
        button.onClick.AddListener(() =>
            GameManager.instance.player.OpenPermissionMenu("Research " + technology.name + " for " + technology.cost + " Production Coins?",
                () => Research()));
        //Start with the node marked as uninteractable
        button.interactable = false;
        //Add the OnNewResearch() method callback to the GameManager Research delegate
        GameManager.instance.OnResearch += OnNewResearch;

    }

    void Start()
    {
        //Call once on start in case we already have technology researched
        OnNewResearch();
    }

    /// <summary>
    /// Order matters: recolour, record the technology, then ResearchCallback, so dependent nodes
    /// check against the updated player.
    /// </summary>
    public void Research()
    {
        // Only this node's button is recoloured; its arrows keep their colour.
        SetColorBlock(researchedColors);
        //Ask the player to add the researched technology to the list.
        GameManager.instance.player.Research(technology);
        //Update the every node on if we can research it
        GameManager.instance.ResearchCallback();
    }

    //Mark the none as interactable if all the previous nodes are researched 
    public void OnNewResearch()
    {
        //Starting nodes are not changed here
        if (start)
            return;

        // This can only enable the button. An already interactable button is never turned back off
        // here.
        bool enable = true;

        foreach (ResearchNodeHandler node in previous)
        {
            //If there is one not researched then set that flag to false
            if (!GameManager.instance.player.IsResearched(node.technology))
            {
                //An unresearched starting node does not block this one
                if (node.start)
                {
                    continue;
                }
                else
                {
                    enable = false;

                    // One missing prerequisite that is not a start node is enough to keep this
                    // node locked, so the rest are not checked.
                    break;
                }

            }
        }
        //If all previous nodes are researched enable this one
        if (enable)
            button.interactable = true;
    }

    void SetColorBlock(ColorBlock colors)
    {
        button.colors = colors;
    }

    //Called every time a change is made in the inspector
    void OnValidate()
    {
        label = GetComponentInChildren<TextMeshProUGUI>();

        // Runs in the editor. A node with an empty label shows its GameObject name, and a node
        // with no child label throws.
        if (label.text == string.Empty)
        {
            label.text = transform.name;
        }
    }

    void OnDestroy()
    {
        //elimanete the arrows
        for (int i = 0; i < arrows.Count; i++)
            Destroy(arrows[i]);
    }
}
