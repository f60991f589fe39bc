/**
 * Defines a stuntwoman specific curriculum level.
 * Curriculum level with ability to enforce more types of mathematical problem.
 * */
using UnityEngine;

[System.Serializable]
public class StuntWomanCurriculumLevel
{
	/** Difference between actual selected answer and target that will still be considered correct.*/
	public int errorMargin;

	/** Defines if the problem should have even numbers only.*/
	public bool evenNumbersOnly;

	/** Defines if the problem should have odd numbers only.*/
	public bool oddNumbersOnly;

	/** Defines if the problem should be a subtraction problem.*/
	public bool subtraction;

	/** Defines the increment between very large points on the ribbon. Makes sure that multiples of this are divisible by 100.*/
	public int majorScaleIncrement = 10;

	/** Defines the increment between small points on the ribbon. Makes sure that multiples of this are divisible  is 100.*/
	public int minorScaleIncrement = 5;

	/** Defines the target increment. Makes sure that multiples of this are divisible by 100.*/
	public int targetIncrement = 10;
}
