/*
 * Serializable record for one rival: a car id, star amount, title and description keys, and two
 * defeat flags.
 */
using System;
using UnityEngine;

namespace Serializer
{

	[Serializable]
	public class RedRival
	{
		public int carId ;
		public int starAmount ;
		public string titleKey;
		public string descriptionKey;
		public bool defeated;
		public bool defeatShown;

	}
}
