/*
 * Tags an inspector field with a System.Type, kept in propType.
 */
using UnityEngine;
using System;

public class BitMaskAttribute : PropertyAttribute
{
    public System.Type propType;
    public BitMaskAttribute(System.Type aType)
    {
        propType = aType;
    }
}
