using UnityEngine;

public class CmpWarAbilityPos : MonoBehaviour
{
    /// <summary>
    /// Touch-help object shared by the child icons. They show it while touched and set its Label
    /// text.
    /// </summary>
    public GameObject guide_;

    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {

    }
}
