/*
 * Holds Inspector references to a Dropdown, an Animator and a Button, with no methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoyAnimationTester : MonoBehaviour
{
    public Dropdown playAnimDropdown;
    public Animator animator;
    public Button exportLog;
}
