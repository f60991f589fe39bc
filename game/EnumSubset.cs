/*
 * Inspector attribute for fields that stores an enum type and the indexes of the options to offer
 * from it.
 */
using UnityEngine;
using System;

[System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class EnumSubset : PropertyAttribute
{

		public System.Type enumType;
		public int[] enumIndexes;

		public EnumSubset(System.Type enumType, params int[] enumOptionIndexes)
		{
				this.enumType = enumType;
				this.enumIndexes = enumOptionIndexes;
		}
}
