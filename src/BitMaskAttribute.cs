/*
 * PropertyAttribute that stores the Type passed to it in propType.
 */
using System;
using UnityEngine;

public class BitMaskAttribute : PropertyAttribute {
	public Type propType;
	public BitMaskAttribute(Type aType){
		propType = aType;
	}
}
