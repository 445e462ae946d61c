using UnityEngine;

/// <summary>
/// The materials a monster model swaps in: while charging an attack, and the flowing one.
/// </summary>
public class MRCharacterMaterial : MonoBehaviour
{
	public Material _holdAttackMaterial;
	public Material _flowMaterial;
}
