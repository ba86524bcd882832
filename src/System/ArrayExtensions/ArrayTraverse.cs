/*
 * Walks the index tuples of an array of any rank, odometer-style, exposing the current tuple in
 * Position, which starts at all zeros.
 */
using System;

namespace System.ArrayExtensions
{
    class ArrayTraverse
    {
        public int[] Position;
        private int[] maxLengths;

        public ArrayTraverse(Array array) {
            maxLengths = new int[array.Rank];
            for (int i = 0; i < array.Rank; ++i) {
                maxLengths[i] = array.GetLength(i) - 1;
            }
            Position = new int[array.Rank];
        }

        /// <summary>
        /// Advances the lowest dimension not yet at its end and zeroes the ones below it. For a 2×2
        /// array this goes (0,0), (1,0), (0,1), (1,1), and the next call returns false.
        /// </summary>
        public bool Step() {
            for (int i = 0; i < Position.Length; ++i) {
                if (Position[i] < maxLengths[i]) {
                    Position[i]++;
                    for (int j = 0; j < i; j++) {
                        Position[j] = 0;
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
