/*
 * Three-value fade state enum: NON, IN and OUT, with NON as zero.
 */
using UnityEngine;
public enum FOXFADE_STATE
{
	NON,
	IN,
	OUT,
}
