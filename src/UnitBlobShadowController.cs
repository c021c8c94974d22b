/*
 * Empty Unity component class; it declares no fields, methods or behaviour.
 */
using UnityEngine;


public class UnitBlobShadowController : MonoBehaviour 
{
}
