/*
 * Spawns a test damage number about every 0.088 seconds. It takes a "Numbers" object from the
 * "TelopCanvasPool" pool at a random x between 140 and 150 and y 216. It formats a fixed large
 * integer through ConvertToNumerationJPN and joins the two outputs. The joined text goes to the
 * spawned Numbers component with a randomly picked damage type.
 */
using UnityEngine;
using Game.System.Utility;

namespace Game.Application
{
	public class NumbersTest : MonoBehaviour
	{
		public float testTimer;
		// Use this for initialization
		void Start()
		{
			testTimer = 0;
		}
		
		// Update is called once per frame
		void Update()
		{
			testTimer += Time.deltaTime;
			if ( 0.088f < testTimer )
			{
				// Resetting to zero instead of subtracting drops any overshoot, so at low frame
				// rates the real interval runs a little over 0.088 s.
				testTimer = 0.0f;

				Vector2 localPosition = new Vector2(UnityEngine.Random.Range(140.0f, 150.0f), 216f);
				Transform t = PathologicalGames.PoolManager.Pools["TelopCanvasPool"].Spawn("Numbers", localPosition, Quaternion.identity);
				string dest;
				string dest2;


				global::System.Numerics.BigInteger buffer = 1234567890123456789L;
				buffer.ToString().ConvertToNumerationJPN(out dest, out dest2);


				int databuf;

				// Range over ints excludes 100, so 11 to 99 (89 of 100 values) pick type 0 and 0
				// to 10 (11 of 100) pick type 1.
				if( UnityEngine.Random.Range(0, 100) > 10 )
				{
					databuf = 0;
				}
				else
				{
					databuf = 1;
				}


				t.gameObject.GetComponent<Numbers>().setDamage(dest + dest2, (Numbers.DamageType)databuf);
			}

		}
	}
}
