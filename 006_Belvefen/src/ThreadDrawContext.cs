using System;
using Belvefen.Drawing;
using Belvefen.Drawing.Styles;

/// <summary>
/// Provides a thread-static drawing state context.
/// </summary>
internal sealed class ThreadDrawContext : DrawContextBase
{
	/// <summary>
	/// Each thread gets its own context, so state set on one thread never reaches another.
	/// </summary>
	[ThreadStatic]
	private static ThreadDrawContext s_Instance;

	private Stroke m_Stroke;
	private Fill m_Fill;
	private RenderAppearance m_Appearance;
	private TextAppearance m_TextAppearance;

	#region State management
	/// <summary>
	/// Creates a new <b>ThreadDrawContext</b>.
	/// </summary>
	private ThreadDrawContext()
	{
		ResetState();
	}

	/// <summary>
	/// Gets the thread-static instance of the <b>ThreadDrawContext</b>.
	/// </summary>
	public static ThreadDrawContext Current()
	{
		// Created lazily the first time a thread asks for it.
		if (s_Instance == null)
			s_Instance = new ThreadDrawContext();

		return s_Instance;
	}

	/// <summary>
	/// Resets the state of the context to a known default.
	/// </summary>
	internal override void ResetState()
	{
		base.ResetState();

		// Each old value is disposed before the shared default replaces it; the defaults
		// themselves are never disposed.
		DisposeFill();
		m_Fill = DrawContext.defaultFill;

		DisposeStroke();
		m_Stroke = DrawContext.defaultStroke;

		DisposeTextAppearance();
		m_TextAppearance = DrawContext.defaultTextAppearance;

		DisposeAppearance();
		m_Appearance = DrawContext.defaultRenderAppearance;
	}

	private void DisposeFill()
	{
		// If 'fill' is not the system default, then dispose it.
		if (m_Fill != null && !object.ReferenceEquals(m_Fill, DrawContext.defaultFill))
			m_Fill.Dispose();
	}

	private void DisposeStroke()
	{
		// If 'stroke' is not the system default, then dispose it.
		if (m_Stroke != null && !object.ReferenceEquals(m_Stroke, DrawContext.defaultStroke))
			m_Stroke.Dispose();
	}

	private void DisposeTextAppearance()
	{
		// If 'textAppearance' is not the system default, then dispose it.
		if (m_TextAppearance != null && !object.ReferenceEquals(m_TextAppearance, DrawContext.defaultTextAppearance))
			m_TextAppearance.Dispose();
	}

	private void DisposeAppearance()
	{
		// If 'appearance' is not the system default, then dispose it.
		if (m_Appearance != null && !object.ReferenceEquals(m_Appearance, DrawContext.defaultRenderAppearance))
			m_Appearance.Dispose();
	}

	internal Fill GetFill()
	{
		return m_Fill;
	}
	internal override void ValidateAppearance(Fill fill)
	{
		// The new value is merged with the current one before the current one is disposed, since
		// the merge reads it.
		Fill newInheritFill = fill.ResolveFill(GetFill(), this);

		DisposeFill();
		m_Fill = newInheritFill;
	}

	internal Stroke GetStroke()
	{
		return m_Stroke;
	}
	internal override void ValidateAppearance(Stroke stroke)
	{
		// Merged before disposal, for the same reason as the fill.
		Stroke newInheritStroke = stroke.MergeWith(GetStroke(), this);

		DisposeStroke();
		m_Stroke = newInheritStroke;
	}

	internal TextAppearance GetTextAppearance()
	{
		return m_TextAppearance;
	}
	internal override void ValidateAppearance(TextAppearance textAppearance)
	{
		// Merged before disposal, for the same reason as the fill.
		TextAppearance newInheritTextStyle = textAppearance.Merge(GetTextAppearance(), this);

		DisposeTextAppearance();
		m_TextAppearance = newInheritTextStyle;
	}

	internal RenderAppearance GetRenderAppearance()
	{
		return m_Appearance;
	}
	internal override void ValidateAppearance(RenderAppearance appearance)
	{
		// Combined before disposal, for the same reason as the fill.
		RenderAppearance newAppearance = appearance.Union(GetRenderAppearance());
		DisposeAppearance();
		m_Appearance = newAppearance;
	}

	#endregion
}
