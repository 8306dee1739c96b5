using System;
using System.Collections.Generic;
using _4Wins;

internal class PlayerAI : Player
{
	private const int Win = 100000;
	private const int Infinity = 1000000;

	private int m_Depth;
	private float m_Level;
	private bool m_Luck;
	private Random m_Random = new Random();

	private int m_Size;
	private int[] m_Board;			// per field: 0 empty, else the player
	private int[][] m_FieldLines;	// per field: the lines through it
	private int[] m_Count;			// stones per line and player: [line * 3 + player]
	private int[] m_Weight;			// rating of a line held by one player, by its stone count
	private int m_Score;			// sum of the line ratings, seen by Player1
	private int[][] m_Moves;		// per remaining depth: the ordered empty fields
	private int[][] m_Keys;

	internal PlayerAI(Players id, int depth, float level, bool luck)
		: base(id, false)
	{
		m_Depth = depth;
		m_Level = level;
		m_Luck = luck;
	}

	internal override void Move(IPlayField field)
	{
		Load(field);
		int me = (int)ID;
		int count = Order(m_Depth, me);
		if (count == 0)
		{
			return;
		}

		int[] moves = m_Moves[m_Depth];
		int pick = moves[m_Random.Next(count)];
		if (m_Random.NextDouble() < m_Level)
		{
			// each move is searched with window (best - 1, +inf) under luck, so equal ratings are exact
			List<int> best = new List<int>();
			int bestScore = -Infinity;
			for (int i = 0; i < count; i++)
			{
				int alpha = m_Luck ? bestScore - 1 : bestScore;
				int score = Put(moves[i], me, 1) ? Win + m_Depth : -Search(m_Depth - 1, -Infinity, -alpha, 3 - me);
				Put(moves[i], me, -1);
				if (score > bestScore)
				{
					bestScore = score;
					best.Clear();
				}
				if (score == bestScore)
				{
					best.Add(moves[i]);
				}
			}
			pick = m_Luck ? best[m_Random.Next(best.Count)] : best[0];
		}

		int n = m_Size;
		field.SetField(new PlayFieldCoordinates(pick / (n * n), pick / n % n, pick % n), ID);
	}

	// negamax with alpha-beta, rated for player p to move; sooner wins rate higher
	private int Search(int depth, int alpha, int beta, int p)
	{
		if (depth == 0)
		{
			return p == 1 ? m_Score : -m_Score;
		}

		int count = Order(depth, p);
		int[] moves = m_Moves[depth];
		for (int i = 0; i < count && alpha < beta; i++)
		{
			int score = Put(moves[i], p, 1) ? Win + depth : -Search(depth - 1, -beta, -alpha, 3 - p);
			Put(moves[i], p, -1);
			alpha = Math.Max(alpha, score);
		}
		return count == 0 ? 0 : alpha;
	}

	// puts (add 1) or takes back (add -1) a stone of player p; true when it completes a line
	private bool Put(int cell, int p, int add)
	{
		bool won = false;
		m_Board[cell] = add > 0 ? p : 0;
		foreach (int line in m_FieldLines[cell])
		{
			m_Score -= Rating(line);
			m_Count[line * 3 + p] += add;
			m_Score += Rating(line);
			won |= m_Count[line * 3 + p] == m_Size;
		}
		return won;
	}

	private int Rating(int line)
	{
		int one = m_Count[line * 3 + 1], two = m_Count[line * 3 + 2];
		return two == 0 ? m_Weight[one] : one == 0 ? -m_Weight[two] : 0;
	}

	// fills m_Moves[depth] with the empty fields, the best gain for player p first
	private int Order(int depth, int p)
	{
		int[] moves = m_Moves[depth], keys = m_Keys[depth];
		int count = 0;
		for (int cell = 0; cell < m_Board.Length; cell++)
		{
			if (m_Board[cell] == 0)
			{
				int gain = 0;
				foreach (int line in m_FieldLines[cell])
				{
					int mine = m_Count[line * 3 + p], theirs = m_Count[line * 3 + 3 - p];
					gain += (theirs == 0 ? m_Weight[mine + 1] - m_Weight[mine] : 0) + (mine == 0 ? m_Weight[theirs] : 0);
				}
				moves[count] = cell;
				keys[count++] = -gain;
			}
		}
		Array.Sort(keys, moves, 0, count);
		return count;
	}

	// copies the board into arrays, field index (x * n + y) * n + z
	private void Load(IPlayField field)
	{
		int n = m_Size = field.Size;
		Line[] lines = field.Lines;
		m_Board = new int[n * n * n];
		m_Count = new int[lines.Length * 3];
		List<int>[] fieldLines = new List<int>[m_Board.Length];
		for (int cell = 0; cell < m_Board.Length; cell++)
		{
			m_Board[cell] = (int)field.GetField(new PlayFieldCoordinates(cell / (n * n), cell / n % n, cell % n));
			fieldLines[cell] = new List<int>();
		}
		for (int line = 0; line < lines.Length; line++)
		{
			for (int i = 0; i < n; i++)
			{
				int cell = (lines[line][i].X * n + lines[line][i].Y) * n + lines[line][i].Z;
				fieldLines[cell].Add(line);
				m_Count[line * 3 + m_Board[cell]]++;
			}
		}

		m_FieldLines = new int[m_Board.Length][];
		for (int cell = 0; cell < m_Board.Length; cell++)
		{
			m_FieldLines[cell] = fieldLines[cell].ToArray();
		}

		m_Weight = new int[n + 1];
		for (int i = 1; i < n; i++)
		{
			m_Weight[i] = (1 << (3 * i)) - 1;
		}
		m_Weight[n] = Win;

		m_Score = 0;
		for (int line = 0; line < lines.Length; line++)
		{
			m_Score += Rating(line);
		}

		m_Moves = new int[m_Depth + 1][];
		m_Keys = new int[m_Depth + 1][];
		for (int i = 0; i <= m_Depth; i++)
		{
			m_Moves[i] = new int[m_Board.Length];
			m_Keys[i] = new int[m_Board.Length];
		}
	}
}
