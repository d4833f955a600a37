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
			int num = 0;
			int count = this.swipeDatas.Count;
			list.Add(this.swipeDatas[num]);
			for (int i = 0; i < count; i++)
			{
				if (Vector2.Distance(this.swipeDatas[num], this.swipeDatas[i]) > 10f)
				{
					num = i;
					list.Add(this.swipeDatas[num]);
				}
			}
			this.swipeDatas = list;
			this.ParseDirection();
		}

		private void ParseDirection()
		{
			this.dirsArr = new List<float>();
			int num = this.swipeDatas.Count;
			for (int i = 0; i < num - 1; i++)
			{
				Vector2 vector = this.swipeDatas[i];
				Vector2 vector2 = this.swipeDatas[i + 1];
				Vector2 vector3 = new Vector2(vector.x - vector2.x, vector.y - vector2.y);
				float f = Vector2.Distance(vector, vector2);
				float num2 = Mathf.Asin(vector3.y / f);
				float num3 = num2 * 57.29578f;
				int quadrant = this.Quadrant(vector, vector2);
				int value = this.GetDirByAngQuad(num3, quadrant);
				this.dirsArr.Add((float)value);
			}
			string str = this.RepDiff();
			this.JudgeIfCircle(str);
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
			string text = string.Empty;
			int count = this.dirsArr.Count;
			int num = 0;
			for (int i = 0; i < count; i++)
			{
				if (num != this.dirsArr[i])
				{
					num = (int)this.dirsArr[i];
					text += this.dirsArr[i];
				}
			}
			return text;
		}

		private void JudgeIfCircle(string str)
		{
			List<int> list = new List<int>();
			for (int i = 0; i < str.Length; i++)
			{
				list.Add(int.Parse(str[i].ToString()));
			}
			int num = 0;
			int num2 = 0;
			for (int j = 0; j < list.Count - 1; j++)
			{
				if (j > 0 && list[j - 1] - list[j] != 1 && list[j] - list[j + 1] != 1)
				{
					num++;
				}
				if (list[j] - list[j + 1] != 1)
				{
					num2++;
				}
			}
			int num3 = 0;
			int num4 = 0;
			for (int k = 0; k < list.Count - 1; k++)
			{
				if (k > 0 && list[k + 1] - list[k] != 1 && list[k] - list[k - 1] != 1)
				{
					num3++;
				}
				if (list[k + 1] - list[k] != 1)
				{
					num4++;
				}
			}
			if (list.Count >= 8 && ((num == 0 && num2 <= 2) || (num == 1 && num2 <= 1) || (num3 == 0 && num4 <= 2) || (num3 == 1 && num4 <= 1)))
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
