/*
 * Pixel helpers for a flat Color array stored row by row, with pixel (x, y) at x + y * xSize. Blur
 * runs a horizontal pass and then a vertical pass, sampling neighbours through GetBlurValue, which
 * clamps offsets at the edges. DownSample halves both sizes through its ref arguments.
 */
using UnityEngine;

namespace CALMENO
{
public static class FXExtensions  {

		public static void Blur(this Color[] thisVal, int xSize, int ySize, int stepSize){
			// Each pass reads from a snapshot, so pixels already blurred never feed their
			// neighbours; per pass the weights add up to 0.22 + 2*0.18 + 2*0.13 = 0.84.
			Color[] copy = thisVal.Clone () as Color[];
			for (int y = 0; y < ySize; y++) {
				for (int x = 0; x < xSize; x++) {
					thisVal [x + y * xSize] = copy [x + y * xSize] * 0.22f;
					thisVal [x + y * xSize] += GetBlurValue (copy, xSize, ySize, x, y, stepSize, 0) * 0.18f;
					thisVal [x + y * xSize] += GetBlurValue (copy, xSize, ySize, x, y, stepSize*2, 0) * 0.13f;
				}
			}

			//down and up

			copy = thisVal.Clone () as Color[];
			for (int y = 0; y < ySize; y++) {
				for (int x = 0; x < xSize; x++) {
					thisVal [x + y * xSize] = copy [x + y * xSize] * 0.22f;
					thisVal [x + y * xSize] += GetBlurValue (copy, xSize, ySize, x, y, 0, stepSize) * 0.18f;
					thisVal [x + y * xSize] += GetBlurValue (copy, xSize, ySize, x, y, 0, stepSize*2) * 0.13f;
				}
			}
		}

		//downsamples x & y by factor of 2, each pixel averages four pixels
		public static Color[] DownSample(this Color[] thisVal, ref int xSize, ref int ySize){
			// An odd size drops its last row or column: 5 by 3 gives 2 by 1, built from x 0 and 2
			// of row 0.
			Color[] smallerVal = new Color[xSize / 2 * (ySize / 2)];



			for (int y = 0; y < ySize-1; y = y + 2) {
				for (int x = 0; x < xSize-1; x = x + 2) {

					smallerVal [x / 2 + y / 2 * (xSize / 2)] =   (thisVal [x + y * xSize] + thisVal [x + 1 + y * xSize] + thisVal [x + 1 + (y + 1) * xSize]+ thisVal [x + (y + 1) * xSize]) / 4f;
				}
			}
			xSize = xSize / 2;
			ySize = ySize / 2;




			return smallerVal;
		}

		//index does not include xsize, 1,1 is the pixel right and above the middle
		public static Color GetBlurValue(this Color[] thisVal, int xSize, int ySize, int index, int indexY, int directionX, int directionY){
			// The offset is first shrunk until the forward sample fits, then shrunk further for
			// the backward one, so with xSize 10, index 9 and directionX 2 both samples fall back
			// to the pixel itself.
			while (index + directionX > xSize -1)
				directionX -= 1;
			while (indexY + directionY > ySize -1)
				directionY -= 1;

			Color val = thisVal [index + directionX + (indexY + directionY) * xSize];

			while (index - directionX < 0)
				directionX -= 1;
			while (indexY - directionY < 0)
				directionY -= 1;

			return val + thisVal [index - directionX + (indexY - directionY) * xSize];
		}

		public static Color[] SetNonBlackAToVisible(this Color[] thisVal){
			for (var i = 0; i < thisVal.Length; i++) {
				if (thisVal [i].r != 0 || thisVal [i].g != 0 || thisVal [i].b != 0)
					thisVal [i].a = 1;
			}
			return thisVal;
		}
	}
}
