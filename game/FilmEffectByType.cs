/*
 * Serializable pairing of a film effect type with the effect component used for it.
 */
using UnityEngine;
using System;

[Serializable]
public class FilmEffectByType {

	public FilmEffectType type;
	public AbstractFilmEffect filmEffect;

}
