/*
 * Decides whether a recorded touch path traces a circle. Init must run first so that points can be
 * appended to swipeDatas, and Motion reads the first point, so it needs at least one. Motion thins
 * the path, ParseDirection turns each remaining segment into one of eight direction codes, RepDiff
 * collapses repeated codes into a digit string, and JudgeIfCircle sets isCircle from how steadily
 * those codes step by one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Context.Core
{
	public class FigureGesture
	{
		public List<Vector2> swipeDatas;

		public bool isCircle;

		private List<float> dirsArr;

		public void Init()
		{
			this.swipeDatas = new List<Vector2>();
		}

		public void Motion()
		{
			List<Vector2> list = new List<Vector2>();
			int lastIndex = 0;
			int count = this.swipeDatas.Count;
			list.Add(this.swipeDatas[lastIndex]);
			for (int i = 0; i < count; i++)
			{
				// Keeps a point only when it lies more than 10 units from the last kept point, so
				// consecutive kept points are never zero apart and the division at the asin step
				// is safe.
				if (Vector2.Distance(this.swipeDatas[lastIndex], this.swipeDatas[i]) > 10f)
				{
					lastIndex = i;
					list.Add(this.swipeDatas[lastIndex]);
				}
			}
			this.swipeDatas = list;
			this.ParseDirection();
		}

		private void ParseDirection()
		{
			this.dirsArr = new List<float>();
			int count = this.swipeDatas.Count;
			for (int i = 0; i < count - 1; i++)
			{
				Vector2 p1 = this.swipeDatas[i];
				Vector2 p2 = this.swipeDatas[i + 1];
				// The delta runs from p2 back to p1, so asin of its y over the length gives an
				// angle from -90 to 90 degrees, for example p1=(0,0), p2=(10,0) gives 0 degrees in
				// quadrant 1, which maps to code 1.
				Vector2 delta = new Vector2(p1.x - p2.x, p1.y - p2.y);
				float distance = Vector2.Distance(p1, p2);
				float radians = Mathf.Asin(delta.y / distance);
				float degrees = radians * Mathf.Rad2Deg;
				// The quadrant separates segments that share the same asin angle but point left or
				// right, since asin alone cannot tell them apart.
				int quadrant = this.Quadrant(p1, p2);
				int dir = this.GetDirByAngQuad(degrees, quadrant);
				this.dirsArr.Add(dir);
			}
			string dirs = this.RepDiff();
			this.JudgeIfCircle(dirs);
		}

		private int Quadrant(Vector2 p1, Vector2 p2)
		{
			if (p2.x >= p1.x)
			{
				if (p2.y <= p1.y)
				{
					return 1;
				}
				return 4;
			}
			if (p2.y <= p1.y)
			{
				return 2;
			}
			return 3;
		}

		private int GetDirByAngQuad(float ang, int quad)
		{
			switch (quad)
			{
			case 1:
				if (ang <= 22.5 && ang >= 0.0)
				{
					return 1;
				}
				if (ang <= 67.5 && ang > 22.5)
				{
					return 8;
				}
				return 7;
			case 2:
				if (ang <= 22.5 && ang >= 0.0)
				{
					return 5;
				}
				if (ang <= 67.5 && ang > 22.5)
				{
					return 6;
				}
				return 7;
			case 3:
				if (ang <= -67.5 && ang >= -90.0)
				{
					return 3;
				}
				if (ang <= -22.5 && ang > -67.5)
				{
					return 4;
				}
				return 5;
			case 4:
				if (ang <= -67.5 && ang >= -90.0)
				{
					return 3;
				}
				if (ang <= -22.5 && ang > -67.5)
				{
					return 2;
				}
				return 1;
			default:
				return 0;
			}
		}

		private string RepDiff()
		{
			string dirs = string.Empty;
			int count = this.dirsArr.Count;
			// Starting at 0 makes the first code always appended, because Quadrant returns only 1
			// to 4 and every case returns a code from 1 to 8; for example codes 1,1,8,8,7 become
			// "187".
			int lastDir = 0;
			for (int i = 0; i < count; i++)
			{
				if (lastDir != this.dirsArr[i])
				{
					lastDir = (int)this.dirsArr[i];
					dirs += this.dirsArr[i];
				}
			}
			return dirs;
		}

		private void JudgeIfCircle(string dirs)
		{
			List<int> list = new List<int>();
			for (int i = 0; i < dirs.Length; i++)
			{
				list.Add(int.Parse(dirs[i].ToString()));
			}
			int descDoubleBreaks = 0;
			int descBreaks = 0;
			// A descending break is any neighbouring pair that does not drop by exactly one, so
			// the wrap from 1 to 8 counts as a break; a double break is a code where both the step
			// in and the step out break.
			for (int j = 0; j < list.Count - 1; j++)
			{
				if (j > 0 && list[j - 1] - list[j] != 1 && list[j] - list[j + 1] != 1)
				{
					descDoubleBreaks++;
				}
				if (list[j] - list[j + 1] != 1)
				{
					descBreaks++;
				}
			}
			int ascDoubleBreaks = 0;
			int ascBreaks = 0;
			for (int k = 0; k < list.Count - 1; k++)
			{
				if (k > 0 && list[k + 1] - list[k] != 1 && list[k] - list[k - 1] != 1)
				{
					ascDoubleBreaks++;
				}
				if (list[k + 1] - list[k] != 1)
				{
					ascBreaks++;
				}
			}
			// At least eight direction changes are required, for example "8765432187" has one
			// descending break (1 to 8) and no double break, so it counts as a circle.
			if (list.Count >= 8 && ((descDoubleBreaks == 0 && descBreaks <= 2) || (descDoubleBreaks == 1 && descBreaks <= 1) || (ascDoubleBreaks == 0 && ascBreaks <= 2) || (ascDoubleBreaks == 1 && ascBreaks <= 1)))
			{
				this.isCircle = true;
				Debug.Log("isCircle");
			}
			else
			{
				this.isCircle = false;
			}
		}
	}
}
