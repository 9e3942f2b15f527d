/*
 * Stack of accumulated transforms, where each level holds a GDI+ Matrix and a matching FMatrix. A
 * push starts from the level below and composes one more transform onto it. The levels live in an
 * array that doubles when full, and Pop resets a level's matrices for reuse instead of discarding
 * them.
 */
using System;
using System.Drawing.Drawing2D;
using Belvefen.Drawing;

// A stack of accumulated transformation matrices.
internal sealed class MatrixStack
{
	private MatrixState[] m_States;
	private int m_Depth;

	public MatrixStack()
	{
		m_States = new MatrixState[16];
		InitializeStates(m_States);
	}

	private static void InitializeStates(MatrixState[] states)
	{
		for (int i = 0; i < states.Length; i++)
			states[i] = MatrixState.Default;
	}

	/// <summary>
	/// Needs at least one push first, because at depth 0 the index is -1.
	/// </summary>
	public Matrix GetTopMatrix()
	{
		return m_States[m_Depth - 1].Matrix;
	}

	public FMatrix GetTopFMatrix()
	{
		return m_States[m_Depth - 1].FMatrix;
	}

	public int GetDepth()
	{
		return m_Depth;
	}

	public Matrix PushScalingTranslation(ElementTransform transform)
	{
		MatrixState state = PushState();
		m_States[m_Depth - 1].FMatrix = transform.ApplyToMatrix(state.Matrix, state.FMatrix);
		return state.Matrix;
	}

	public Matrix PushMatrix(FMatrix matrix)
	{
		MatrixState state = PushState();
		using (Matrix gdiMatrix = matrix.GetMatrix())
		{
			// Prepending applies the new transform before everything inherited from the lower
			// levels.
			state.Matrix.Multiply(gdiMatrix, MatrixOrder.Prepend);
		}
		m_States[m_Depth - 1].FMatrix = matrix * state.FMatrix;
		return state.Matrix;
	}

	private MatrixState PushState()
	{
		// Growing copies the first m_Depth levels. New slots start with a null Matrix, which the
		// next lines create lazily.
		if (m_Depth == m_States.Length)
		{
			MatrixState[] states = new MatrixState[2 * m_States.Length];
			InitializeStates(states);
			Array.Copy(m_States, 0, states, 0, m_Depth);
			m_States = states;
		}

		MatrixState state = m_States[m_Depth];
		if (state.Matrix == null)
		{
			m_States[m_Depth].Matrix = new Matrix();
			state = m_States[m_Depth];
		}

		if (m_Depth > 0)
		{
			MatrixState previous = m_States[m_Depth - 1];
			if (previous.Matrix != null)
			{
				// The slot's matrix is identity here, either new or reset by Pop, so appending the
				// parent's matrix copies the inherited transform.
				state.Matrix.Multiply(previous.Matrix, MatrixOrder.Append);
				state.FMatrix = previous.FMatrix;
				m_States[m_Depth] = state;
			}
		}

		m_Depth++;
		return state;
	}

	public void Pop()
	{
		if (m_Depth <= 0)
			return;

		m_Depth--;
		m_States[m_Depth].Reset();
	}

	public void PopAll()
	{
		while (m_Depth > 0)
			Pop();
	}

	private struct MatrixState
	{
		public Matrix Matrix;
		public FMatrix FMatrix;

		public MatrixState(Matrix matrix, FMatrix fMatrix)
		{
			Matrix = matrix;
			FMatrix = fMatrix;
		}

		public static MatrixState Default = new MatrixState(null, FMatrix.Identity);

		public void Reset()
		{
			Matrix.Reset();
			FMatrix.Reset();
		}
	}
}
