/*
 * Delegate signature taking a target GameObject and a Hashtable of arguments.
 */
using System.Collections;
using UnityEngine;
public delegate void iTweenAction(GameObject target, Hashtable args);
