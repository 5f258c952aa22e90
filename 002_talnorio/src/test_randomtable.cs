/*
 * Pressing A writes a million raw and a million normalized values from a 16-bit linear feedback
 * shift register to "seed_<seed>.txt".
 */
using UnityEngine;
using System.IO;
using System.Text;

public class test_randomtable : MonoBehaviour {
	public uint seed = 1;
	Rand1 r = new Rand1();

	void Start () {
	}

	void Update () {
		if( Input.GetKeyDown(KeyCode.A) )
		{
			var b = new StringBuilder();

			r.clear(seed);
			b.AppendLine("seed : " + r.seed);

			// i runs from 0 to 999999 inclusive, which gives 1,000,000 lines.
			for (int i = 0; i <= 999999; ++i)
			{
				b.AppendLine( string.Format("n:{0} r:{1}", i, r.rand()) );
			}

			b.AppendLine(" ");
			b.AppendLine(" ");
			b.AppendLine ("normalize");

			// Reseeding makes the normalized list come from the same sequence as the raw list.
			r.clear(seed);
			for (int i = 0; i <= 999999; ++i)
			{
				b.AppendLine( string.Format("n:{0} r:{1}", i, r.NormalizeRand() ) );
			}

			File.WriteAllText( string.Format("seed_{0}.txt", r.seed ), b.ToString() );
		}
	}

	private class Rand1
	{
		public uint seed;
		/// <summary>
		/// A state of zero stays zero forever, so clear must not be given 0.
		/// </summary>
		private uint lfsr = 0xACE1;// NEVER 0
		private uint bit               ;

		public Rand1 () {}
		public void clear(uint seed)
		{
			this.seed = seed;
			lfsr = this.seed;
		}
		public uint rand()
		{
			// Taps are bits 0, 2, 3 and 5, and the new bit enters at bit 15. Example: state 1
			// gives bit 1 and returns 32768.
			bit = ((lfsr >> 0) ^ (lfsr >> 2) ^ (lfsr >> 3) ^ (lfsr >> 5) ) & 1 ;
			return lfsr =  (lfsr >> 1) | (bit << 15);
		}
		public float NormalizeRand()
		{
			// Dividing by 65536 maps a 16-bit state into the range from 0 up to but not including
			// 1.
			return (float)rand() / (float)0x10000 ;
		}
	};
};
