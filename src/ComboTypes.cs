/*
 * Holds a fixed table of 47 three-by-three boolean masks, one matcher each, which Define builds by
 * hand. Each mask is three inner arrays of three flags. The masks run from all nine cells set,
 * through shapes with one, two or more cells cleared, to single straight lines of three set cells.
 * The count of set cells mostly falls along the table, but not strictly.
 */
using UnityEngine;


public class ComboTypes
{
	/* explanation:
	 * The crystal combo matching is performed as a 3x3 convolution over the game field.
	 * Each matcher specifies which crystal lines have to match.
	 */
	public bool[][][] types;
	
	/// <summary>
	/// Leaves types null; Define has to run before any mask is read.
	/// </summary>
	public ComboTypes ()
	{
	}
	
	/// <summary>
	/// Each call builds a new table and replaces the field, so code still holding the previous
	/// array keeps the old masks.
	/// </summary>
	public void Define ()
	{
		// Indexes run from 0 to 46. Below, [a][b] means types[n][a][b], and shapes are described
		// with each inner array as a row.
		types = new bool[47][][];
		// Mask 0 has all nine cells set.
		types[0] =  new bool[3][];
		types[0][0] = new bool[]{true,true,true};
		types[0][1] = new bool[]{true,true,true};
		types[0][2] = new bool[]{true,true,true};
		// Masks 1 to 9 each clear exactly one cell. Across them, each of the nine cells is the
		// cleared one once, starting here with the centre.
		types[1] =  new bool[3][];
		types[1][0] = new bool[]{true,true,true};
		types[1][1] = new bool[]{true,false,true};
		types[1][2] = new bool[]{true,true,true};
		types[2] =  new bool[3][];
		types[2][0] = new bool[]{false,true,true};
		types[2][1] = new bool[]{true,true,true};
		types[2][2] = new bool[]{true,true,true};
		types[3] =  new bool[3][];
		types[3][0] = new bool[]{true,true,false};
		types[3][1] = new bool[]{true,true,true};
		types[3][2] = new bool[]{true,true,true};
		types[4] =  new bool[3][];
		types[4][0] = new bool[]{true,true,true};
		types[4][1] = new bool[]{true,true,true};
		types[4][2] = new bool[]{true,true,false};
		types[5] =  new bool[3][];
		types[5][0] = new bool[]{true,true,true};
		types[5][1] = new bool[]{true,true,true};
		types[5][2] = new bool[]{false,true,true};
		types[6] =  new bool[3][];
		types[6][0] = new bool[]{true,true,true};
		types[6][1] = new bool[]{true,true,true};
		types[6][2] = new bool[]{true,false,true};
		types[7] =  new bool[3][];
		types[7][0] = new bool[]{true,true,true};
		types[7][1] = new bool[]{false,true,true};
		types[7][2] = new bool[]{true,true,true};
		types[8] =  new bool[3][];
		types[8][0] = new bool[]{true,false,true};
		types[8][1] = new bool[]{true,true,true};
		types[8][2] = new bool[]{true,true,true};
		types[9] =  new bool[3][];
		types[9][0] = new bool[]{true,true,true};
		types[9][1] = new bool[]{true,true,false};
		types[9][2] = new bool[]{true,true,true};
		// Masks 10 and 11 clear two opposite edge-middle cells: [0][1] with [2][1], then [1][0]
		// with [1][2].
		types[10] =  new bool[3][];
		types[10][0] = new bool[]{true,false,true};
		types[10][1] = new bool[]{true,true,true};
		types[10][2] = new bool[]{true,false,true};
		types[11] =  new bool[3][];
		types[11][0] = new bool[]{true,true,true};
		types[11][1] = new bool[]{false,true,false};
		types[11][2] = new bool[]{true,true,true};
		// Masks 12 to 19 clear a corner plus the edge-middle cell beside it, leaving seven set;
		// mask 12 clears [2][1] and [2][2].
		types[12] =  new bool[3][];
		types[12][0] = new bool[]{true,true,true};
		types[12][1] = new bool[]{true,true,true};
		types[12][2] = new bool[]{true,false,false};
		types[13] =  new bool[3][];
		types[13][0] = new bool[]{true,true,true};
		types[13][1] = new bool[]{false,true,true};
		types[13][2] = new bool[]{false,true,true};
		types[14] =  new bool[3][];
		types[14][0] = new bool[]{false,false,true};
		types[14][1] = new bool[]{true,true,true};
		types[14][2] = new bool[]{true,true,true};
		types[15] =  new bool[3][];
		types[15][0] = new bool[]{true,true,false};
		types[15][1] = new bool[]{true,true,false};
		types[15][2] = new bool[]{true,true,true};
		types[16] =  new bool[3][];
		types[16][0] = new bool[]{true,true,true};
		types[16][1] = new bool[]{true,true,true};
		types[16][2] = new bool[]{false,false,true};
		types[17] =  new bool[3][];
		types[17][0] = new bool[]{false,true,true};
		types[17][1] = new bool[]{false,true,true};
		types[17][2] = new bool[]{true,true,true};
		types[18] =  new bool[3][];
		types[18][0] = new bool[]{true,false,false};
		types[18][1] = new bool[]{true,true,true};
		types[18][2] = new bool[]{true,true,true};
		types[19] =  new bool[3][];
		types[19][0] = new bool[]{true,true,true};
		types[19][1] = new bool[]{true,true,false};
		types[19][2] = new bool[]{true,true,false};
		// Masks 20 to 23 clear the two corners of one side; mask 20 clears [2][0] and [2][2].
		types[20] =  new bool[3][];
		types[20][0] = new bool[]{true,true,true};
		types[20][1] = new bool[]{true,true,true};
		types[20][2] = new bool[]{false,true,false};
		types[21] =  new bool[3][];
		types[21][0] = new bool[]{false,true,true};
		types[21][1] = new bool[]{true,true,true};
		types[21][2] = new bool[]{false,true,true};
		types[22] =  new bool[3][];
		types[22][0] = new bool[]{false,true,false};
		types[22][1] = new bool[]{true,true,true};
		types[22][2] = new bool[]{true,true,true};
		types[23] =  new bool[3][];
		types[23][0] = new bool[]{true,true,false};
		types[23][1] = new bool[]{true,true,true};
		types[23][2] = new bool[]{true,true,false};
		// Mask 24 keeps only the centre and its four edge neighbours, a plus shape of five cells,
		// although the masks after it have six or seven.
		types[24] =  new bool[3][];
		types[24][0] = new bool[]{false,true,false};
		types[24][1] = new bool[]{true,true,true};
		types[24][2] = new bool[]{false,true,false};
		// Masks 25 to 28 drop one whole outer line and keep six cells. Mask 25 clears index 2 in
		// every inner array, 26 clears the last inner array, 27 clears index 0 everywhere, and 28
		// clears the first inner array.
		types[25] =  new bool[3][];
		types[25][0] = new bool[]{true,true,false};
		types[25][1] = new bool[]{true,true,false};
		types[25][2] = new bool[]{true,true,false};
		types[26] =  new bool[3][];
		types[26][0] = new bool[]{true,true,true};
		types[26][1] = new bool[]{true,true,true};
		types[26][2] = new bool[]{false,false,false};
		types[27] =  new bool[3][];
		types[27][0] = new bool[]{false,true,true};
		types[27][1] = new bool[]{false,true,true};
		types[27][2] = new bool[]{false,true,true};
		types[28] =  new bool[3][];
		types[28][0] = new bool[]{false,false,false};
		types[28][1] = new bool[]{true,true,true};
		types[28][2] = new bool[]{true,true,true};
		// Masks 29 to 32 clear the centre together with one edge-middle cell, leaving seven; mask
		// 29 clears [0][1] and [1][1].
		types[29] =  new bool[3][];
		types[29][0] = new bool[]{true,false,true};
		types[29][1] = new bool[]{true,false,true};
		types[29][2] = new bool[]{true,true,true};
		types[30] =  new bool[3][];
		types[30][0] = new bool[]{true,true,true};
		types[30][1] = new bool[]{true,false,false};
		types[30][2] = new bool[]{true,true,true};
		types[31] =  new bool[3][];
		types[31][0] = new bool[]{true,true,true};
		types[31][1] = new bool[]{true,false,true};
		types[31][2] = new bool[]{true,false,true};
		types[32] =  new bool[3][];
		types[32][0] = new bool[]{true,true,true};
		types[32][1] = new bool[]{false,false,true};
		types[32][2] = new bool[]{true,true,true};
		// Masks 33 to 36 keep five cells in a T: one full outer line plus the middle line that
		// crosses it. Mask 33 keeps all of inner array 0 and index 1 of the other two.
		types[33] =  new bool[3][];
		types[33][0] = new bool[]{true,true,true};
		types[33][1] = new bool[]{false,true,false};
		types[33][2] = new bool[]{false,true,false};
		types[34] =  new bool[3][];
		types[34][0] = new bool[]{false,false,true};
		types[34][1] = new bool[]{true,true,true};
		types[34][2] = new bool[]{false,false,true};
		types[35] =  new bool[3][];
		types[35][0] = new bool[]{false,true,false};
		types[35][1] = new bool[]{false,true,false};
		types[35][2] = new bool[]{true,true,true};
		types[36] =  new bool[3][];
		types[36][0] = new bool[]{true,false,false};
		types[36][1] = new bool[]{true,true,true};
		types[36][2] = new bool[]{true,false,false};
		// Masks 37 to 40 keep five cells in an L: two full outer lines meeting at a corner. Mask
		// 37 keeps inner array 0 and index 0 of the other two.
		types[37] =  new bool[3][];
		types[37][0] = new bool[]{true,true,true};
		types[37][1] = new bool[]{true,false,false};
		types[37][2] = new bool[]{true,false,false};
		types[38] =  new bool[3][];
		types[38][0] = new bool[]{true,true,true};
		types[38][1] = new bool[]{false,false,true};
		types[38][2] = new bool[]{false,false,true};
		types[39] =  new bool[3][];
		types[39][0] = new bool[]{false,false,true};
		types[39][1] = new bool[]{false,false,true};
		types[39][2] = new bool[]{true,true,true};
		types[40] =  new bool[3][];
		types[40][0] = new bool[]{true,false,false};
		types[40][1] = new bool[]{true,false,false};
		types[40][2] = new bool[]{true,true,true};
		// Masks 41 to 43 keep a single full inner array: first, middle, then last. Masks 44 to 46
		// keep the same index (0, 1, then 2) in all three inner arrays.
		types[41] =  new bool[3][];
		types[41][0] = new bool[]{true,true,true};
		types[41][1] = new bool[]{false,false,false};
		types[41][2] = new bool[]{false,false,false};
		types[42] =  new bool[3][];
		types[42][0] = new bool[]{false,false,false};
		types[42][1] = new bool[]{true,true,true};
		types[42][2] = new bool[]{false,false,false};
		types[43] =  new bool[3][];
		types[43][0] = new bool[]{false,false,false};
		types[43][1] = new bool[]{false,false,false};
		types[43][2] = new bool[]{true,true,true};
		types[44] =  new bool[3][];
		types[44][0] = new bool[]{true,false,false};
		types[44][1] = new bool[]{true,false,false};
		types[44][2] = new bool[]{true,false,false};
		types[45] =  new bool[3][];
		types[45][0] = new bool[]{false,true,false};
		types[45][1] = new bool[]{false,true,false};
		types[45][2] = new bool[]{false,true,false};
		types[46] =  new bool[3][];
		types[46][0] = new bool[]{false,false,true};
		types[46][1] = new bool[]{false,false,true};
		types[46][2] = new bool[]{false,false,true};

	}
}
