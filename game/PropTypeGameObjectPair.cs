using System;
using UnityEngine;

/// <summary>
/// Inspector pairing of a prop type with its icon object.
/// </summary>
[Serializable]
public class PropTypeGameObjectPair
{
  public PropType propType;
  public GameObject gameObject;
}
