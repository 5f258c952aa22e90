/*
 * Decides a win with a given percent chance by filling a 100-slot array with that many true
 * values, shuffling it and reading the first slot.
 */
using UnityEngine;

namespace talnorio.Util
{
    public class RandomBox
    {
        static bool[] arr = new bool[100];
        static bool isGenerated = false;
        static int index = 0;

        /// <summary>
        /// 넓이 100 배열 생성
        /// </summary>
        /// <param name="rate">확률 (0~100)%</param>
        static void Generate(int rate)
        {
            for (int i = 0; i < rate; i++)
            {
                arr[i] = true;
            }
            for (int i = rate; i < arr.Length; i++)
            {
                arr[i] = false;
            }
        }

        static void Shuffle()
        {
            for (int i = 0; i < arr.Length; i++)
            {
                var rnd = Random.Range(0, arr.Length);
                var temp = arr[i];
                arr[i] = arr[rnd];
                arr[rnd] = temp;
            }
        }

        /// <summary>
        /// rate must lie in 0 to 100, since other values make Generate index outside the array and
        /// throw; rate 30 fills 30 true slots before shuffling.
        /// </summary>
        public static bool Get(int rate)
        {
            isGenerated = true;
            Generate(rate);
            Shuffle();
            var isWin = arr[0];
            return isWin;
        }
    }
}
