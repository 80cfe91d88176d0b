/*
 * Declares empty Start, Update and 2D trigger enter and exit handlers, so the component adds no
 * behaviour.
 */
using UnityEngine;

public class CmpWarUnitPosition : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }

    private void OnTriggerEnter2D(Collider2D col)
    {

    }

    private void OnTriggerExit2D(Collider2D col)
    {

    }
}
