/*
 * Declares a single parameterless Call callback for implementers.
 */
using UnityEngine;

public interface CmpAADDelegate
{
    void Call();
}
