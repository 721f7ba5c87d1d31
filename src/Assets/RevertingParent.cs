/*
 * Declares an empty component deriving from MyBehaviour, with no members.
 */
using UnityEngine;

public class RevertingParent : MyBehaviour 
{ 
    
}
