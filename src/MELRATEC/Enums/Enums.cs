/*
 * Store and ad size choices with fixed numeric values.
 */
using UnityEngine;


namespace MELRATEC.Enums {
	public enum Store {
		None = 0,
		Itunes = 1,
		Amazon = 2,
		GooglePlay = 3,
		Localhost = 4
	}


	public enum AdSize {
		None = -1,
		Banner = 0,
		Square = 4
	}

}
