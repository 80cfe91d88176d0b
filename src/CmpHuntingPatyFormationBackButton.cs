/*
 * Loads HuntingPartyScene by name through Application.LoadLevel when BackButton is called.
 */
using UnityEngine;

public class CmpHuntingPatyFormationBackButton : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }

    public void BackButton()
    {
        Application.LoadLevel("HuntingPartyScene");
    }
}
