/*
 * Integer helpers. Max and Min choose between two BigIntegers, and PowLight raises an int by
 * repeated multiplication. Pow and PowScale raise a float to an integer power in fixed point: they
 * return the power of the scaled value and the power of the scale, so the division happens once at
 * the end.
 */
using UnityEngine;
using System.Numerics;

namespace Game.System
{
        public class MathEx {
        
        public static BigInteger Max(BigInteger val1, BigInteger  val2)
        {
                // On a tie, val1 is returned; Min does the same.
                if (val1 >= val2) {
                        return val1;
                }
                else {
                        return val2;
                }
        }      

        public static BigInteger Min(BigInteger val1,BigInteger val2)
        {
                if (val1 <= val2) {
                        return val1;
                }
                else {
                        return  val2;
                }
        }

        public static int PowLight(int x,int y)
        {
                if(y==0){
                        return 1;
                }else if(y<0){
                        return 0;
                }
                //毎回結果を取得するのは無駄が多い。
                //y = 指数
                int XX = x;
                // Example x=2, y=3: XX starts at 2, then becomes 4, then 8. This is plain int
                // arithmetic, so results beyond the int range follow the build's overflow checking
                // setting.
                for(int s=1; s<y; s++){
                        XX *= x;
                }
                return XX;
        }

        public static BigInteger Pow(float x, int y, int scale = 3)
        {
                //常時高速化 ちょっと早い
                BigInteger XX;
                BigInteger LL;
                PowScale(x,y,out XX, out LL , scale);
                return XX/LL;
        }

        public static void PowScale(float x, int y, out  BigInteger XX, out  BigInteger LL, int scale = 3)
        {
                //毎回結果を取得するのは無駄が多い。
                //y =　指数
                if (y == 0) {
                        XX = 1;
                        LL = 1;
                        return;
                } else if (y == -1) {
                        // 1/x is scaled before it is cut to a whole number: x = 0.4 gives 2500/1000.
                        XX = (BigInteger)((long)(1000f / x));
                        LL = 1000;
                        return;
                } else if (y < 0) {
                        // Exponents below -1 give 0 over 1, so Pow returns 0.
                        XX = 0;
                        LL = 1;
                        return;
                }
                // x is scaled by 10^scale and truncated to a long, which keeps scale decimal
                // digits. XX gets X^y and LL gets 10^(scale*y). Example x=1.5, y=2, scale 3:
                // X=1500, XX=2,250,000, LL=1,000,000, and Pow returns 2 because BigInteger
                // division truncates.
                long sq = PowLight(10,scale);
                //10^3 = 1000
                x *= (int)sq;
                BigInteger L = (BigInteger)sq;
                BigInteger X = (long)x;

                LL = L;
                XX = X;

                for (int s=1; s<y; s++) {
                        XX= XX * X;
                        LL = LL * L;
                }
        }       
        }
}
