/*
 * Packs an element's state into a 32-bit flag word and a byte of mode bits. AdvanceState and
 * AdvanceStateDetailed move the state through transitions, and Merge, Blend, Intersect and
 * BlendLight combine it with another state. ToString labels bits 0–5 with 24 and 25 as A, bits
 * 6–11 with 26 as D, bits 12–17 as C, bits 18–23 as CD, and the rest as O. Several helpers shift a
 * higher group down onto bits 0–5, so a bit in one group can block the matching first-group bit,
 * or be copied into it. Mutating methods change the struct in place, so a caller working on a copy
 * loses the change.
 */
using System;
using System.Text;
using Belvefen.Drawing;
internal partial struct ElementFlags:IFormattable
{
	private ElementFlagBits bits;
	private ElementModeBits modes;
	/// <summary>
	/// The single-argument constructor zeroes the mode byte, so every result of Merge, Blend,
	/// Intersect and BlendLight has no mode bits.
	/// </summary>
	private ElementFlags(ElementFlagBits flagBits)
	{
		bits=flagBits;
		modes=(ElementModeBits)0;
	}
	private ElementFlags(ElementFlagBits flagBits,ElementModeBits modeBits)
	{
		bits=flagBits;
		modes=modeBits;
	}
	public static readonly ElementFlags PrimaryStyle=new ElementFlags((ElementFlagBits)1358954547u);
	public static readonly ElementFlags SecondaryStyle=new ElementFlags((ElementFlagBits)1375957027u);
	public static readonly ElementFlags EmptyState=new ElementFlags((ElementFlagBits)0u);
	/// <summary>
	/// DefaultState has only bit 30 set, the bit IsSelected tests, so an empty ElementStateStack
	/// reports a selected state.
	/// </summary>
	public static readonly ElementFlags DefaultState=new ElementFlags((ElementFlagBits)1073741824u);
	internal static readonly ElementFlags StampedState=new ElementFlags((ElementFlagBits)1140850688u);
	internal static readonly ElementFlags PendingState=new ElementFlags((ElementFlagBits)1073938432u);
	/// <summary>
	/// Moves bits 6–11 (mask 4032) down onto bits 0–5, where MarkPending and the combine methods
	/// use them to drop first-group bits. Example: with bits 6 and 8 set the result is 5, which
	/// blocks bits 0 and 2.
	/// </summary>
	private static ElementFlagBits SuppressedBits(ElementFlagBits value)=>(ElementFlagBits)((uint)(value&(ElementFlagBits)4032u)>>6);
	/// <summary>
	/// Copies bits 12–17 down onto bits 0–5, and bit 25 down onto bit 24.
	/// </summary>
	private static ElementFlagBits PropagatedBits(ElementFlagBits value)=>(ElementFlagBits)((uint)(value&(ElementFlagBits)258048u)>>12|(uint)(value&(ElementFlagBits)33554432u)>>1);
	private static ElementFlagBits ChildDirtyBits(ElementFlagBits value)=>(ElementFlagBits)((uint)(value&(ElementFlagBits)258048u)>>12);
	/// <summary>
	/// Same computation as ChildDirtyBits.
	/// </summary>
	private static ElementFlagBits ChildDirtyBitsLight(ElementFlagBits value)=>(ElementFlagBits)((uint)(value&(ElementFlagBits)258048u)>>12);
	/// <summary>
	/// Moves bits 18–23 down onto bits 0–5, where the combine methods clear them from the result.
	/// </summary>
	private static ElementFlagBits ChildDetailBits(ElementFlagBits value)=>(ElementFlagBits)((uint)(value&(ElementFlagBits)16515072u)>>18);
	/// <summary>
	/// Maps bit 26 onto bit 24.
	/// </summary>
	private static ElementFlagBits ErrorBits(ElementFlagBits value)=>(ElementFlagBits)((uint)(value&(ElementFlagBits)67108864u)>>2);
	/// <summary>
	/// Spreads bit 26 onto both bit 25 and bit 24, so that one set bit masks two lower ones.
	/// </summary>
	private static ElementFlagBits ErrorSpreadBits(ElementFlagBits value)
	{
		uint error=(uint)value&67108864u;
		return (ElementFlagBits)(error>>1|error>>2);
	}
	private static bool HasAny(ElementFlagBits value,ElementFlagBits mask)=>(value&mask)!=(ElementFlagBits)0;
	public ElementFlags WithPrimary()=>WithStyle(PrimaryStyle);
	public ElementFlags WithSecondary()=>WithStyle(SecondaryStyle);
	/// <summary>
	/// The two masks are complements of each other. Bits 6–11, 18–23, 26, 30 and 31 come from this
	/// value, and every other bit comes from the style. The mode byte loses only bit 4, the overlay
	/// mode.
	/// </summary>
	private ElementFlags WithStyle(ElementFlags style)
	{
		return new ElementFlags(bits&(ElementFlagBits)3304853440u|style.bits&(ElementFlagBits)990113855u,modes&(ElementModeBits)239);
	}
	/// <summary>
	/// Locked, pinned and hidden are bits 28, 29 and 31, and each is set or cleared on its own
	/// through SetBits.
	/// </summary>
	public bool IsLocked()=>HasAll((ElementFlagBits)268435456u);
	public void SetLocked(bool value)
	{
		SetBits((ElementFlagBits)268435456u,value);
	}
	public bool IsPinned()=>HasAll((ElementFlagBits)536870912u);
	public void SetPinned(bool value)
	{
		SetBits((ElementFlagBits)536870912u,value);
	}
	public bool IsHidden()=>HasAll((ElementFlagBits)2147483648u);
	public void SetHidden(bool value)
	{
		SetBits((ElementFlagBits)2147483648u,value);
	}
	public bool IsSelected()=>HasAll((ElementFlagBits)1073741824u);
	/// <summary>
	/// Enabled means bit 11 is clear; Disable sets that bit and Enable always clears it.
	/// </summary>
	public bool IsEnabled()=>!HasAll((ElementFlagBits)2048u);
	/// <summary>
	/// Mode byte layout: bit 0 is primary, 1 secondary, 2 tertiary, 3 quaternary, 4 overlay and 5
	/// detached, and bits 6–7 hold the scrolling mode.
	/// </summary>
	public bool IsPrimaryMode()=>(modes&(ElementModeBits)1)!=(ElementModeBits)0;
	public bool IsSecondaryMode()=>(modes&(ElementModeBits)2)!=(ElementModeBits)0;
	public void SetSecondaryMode(bool value)
	{
		SetModeBits((ElementModeBits)2,value);
	}
	/// <summary>
	/// The Checked accessors read and write the same mode bits as the plain ones, so setting either
	/// one changes both.
	/// </summary>
	public bool IsSecondaryModeChecked()=>(modes&(ElementModeBits)2)!=(ElementModeBits)0;
	public void SetSecondaryModeChecked(bool value)
	{
		SetModeBits((ElementModeBits)2,value);
	}
	public bool IsTertiaryMode()=>(modes&(ElementModeBits)4)!=(ElementModeBits)0;
	public void SetTertiaryMode(bool value)
	{
		SetModeBits((ElementModeBits)4,value);
	}
	public bool IsQuaternaryMode()=>(modes&(ElementModeBits)8)!=(ElementModeBits)0;
	public void SetQuaternaryMode(bool value)
	{
		SetModeBits((ElementModeBits)8,value);
	}
	public bool IsTertiaryModeChecked()=>(modes&(ElementModeBits)4)!=(ElementModeBits)0;
	public void SetTertiaryModeChecked(bool value)
	{
		SetModeBits((ElementModeBits)4,value);
	}
	public bool IsQuaternaryModeChecked()=>(modes&(ElementModeBits)8)!=(ElementModeBits)0;
	public void SetQuaternaryModeChecked(bool value)
	{
		SetModeBits((ElementModeBits)8,value);
	}
	public bool IsOverlayMode()=>(modes&(ElementModeBits)16)!=(ElementModeBits)0;
	public void SetOverlayMode(bool value)
	{
		SetModeBits((ElementModeBits)16,value);
	}
	public bool IsDetachedMode()=>(modes&(ElementModeBits)32)!=(ElementModeBits)0;
	public void SetDetachedMode(bool value)
	{
		SetModeBits((ElementModeBits)32,value);
	}
	public ScrollingMode GetScrollingMode()
	{
		// Bits 6–7 form a two-bit field; a value of 0 maps to Default.
		switch(modes&(ElementModeBits)192)
		{
		case (ElementModeBits)64:
			return ScrollingMode.Accurate;
		case (ElementModeBits)128:
			return ScrollingMode.FastNoFlicker;
		case (ElementModeBits)192:
			return ScrollingMode.Fastest;
		default:
			return ScrollingMode.Default;
		}
	}
	public void SetScrollingMode(ScrollingMode mode)
	{
		// Any mode not listed, Default included, writes 0 into bits 6–7. The mask 63 keeps bits
		// 0–5, so the other modes survive.
		ElementModeBits scrolling=(ElementModeBits)0;
		switch(mode)
		{
		case ScrollingMode.Accurate:
			scrolling=(ElementModeBits)64;
			break;
		case ScrollingMode.FastNoFlicker:
			scrolling=(ElementModeBits)128;
			break;
		case ScrollingMode.Fastest:
			scrolling=(ElementModeBits)192;
			break;
		}
		modes=(ElementModeBits)((modes&(ElementModeBits)63)|scrolling);
	}
	/// <summary>
	/// The three boundary tests return true when any of their bits is set. Boundary pending tests
	/// bits 0, 1, 3, 24 and 25, outer tests 12, 13, 15 and 25, and inner tests 24 and 25.
	/// </summary>
	public bool IsBoundaryPending()=>HasAny(bits,(ElementFlagBits)50331659u);
	public bool IsOuterBoundary()=>HasAny(bits,(ElementFlagBits)33599488u);
	public bool IsInnerBoundary()=>HasAny(bits,(ElementFlagBits)50331648u);
	public bool IsErrorFlagged()=>HasAll((ElementFlagBits)16777216u);
	public bool IsHitPending()=>HasAll((ElementFlagBits)1u);
	public bool IsPathBased()=>HasAll((ElementFlagBits)2u);
	public bool IsSpanBound()=>(bits&(ElementFlagBits)8u)!=(ElementFlagBits)0;
	/// <summary>
	/// Tests bits 2, 4 and 5, which are exactly the bits ClearSelectionBits removes.
	/// </summary>
	public bool HasAnyPrimaryPending()=>HasAny(bits,(ElementFlagBits)52u);
	public bool IsPartialPathBased()=>HasAll((ElementFlagBits)4u);
	public bool IsPrimaryRegion()=>HasAll((ElementFlagBits)16u);
	public bool IsDetailRegion()=>HasAll((ElementFlagBits)32u);
	/// <summary>
	/// Applies one ChangeKind and returns whether a relevant bit changed. followUp receives the
	/// next kind, or 0 when there is none. Kinds 11 and 12 only switch primary mode and always
	/// report no change. Kinds 1, 3, 8, 9, 10 and 14, and any other unlisted value, throw.
	/// </summary>
	public bool AdvanceState(ChangeKind change,out ChangeKind followUp,out bool invalidate)
	{
		followUp=(ChangeKind)0;
		bool changed;
		switch(change)
		{
		case (ChangeKind)2:
			followUp=(ChangeKind)3;
			changed=MarkPending((ElementFlagBits)16777264u);
			break;
		case (ChangeKind)6:
		case (ChangeKind)7:
			followUp=(ChangeKind)10;
			changed=MarkPending((ElementFlagBits)285212723u);
			break;
		case (ChangeKind)4:
		case (ChangeKind)5:
			followUp=(ChangeKind)9;
			changed=MarkPending((ElementFlagBits)285212723u);
			break;
		case (ChangeKind)11:
			EnterPrimaryMode();
			changed=false;
			break;
		case (ChangeKind)12:
			LeavePrimaryMode();
			changed=false;
			break;
		case (ChangeKind)13:
			followUp=(ChangeKind)14;
			changed=Select();
			break;
		case (ChangeKind)15:
			changed=Deselect();
			break;
		case (ChangeKind)16:
			followUp=(ChangeKind)10;
			changed=Enable();
			break;
		case (ChangeKind)17:
			followUp=(ChangeKind)10;
			changed=Disable();
			break;
		default:
			throw new InvalidOperationException("Unknown Element change");
		}
		// Pinned and primary mode are read after the transition, so the changed state decides
		// whether invalidate is set.
		invalidate=(changed&&!IsPinned()&&!IsPrimaryMode());
		return changed;
	}
	/// <summary>
	/// Same shape as AdvanceState, but its masks also touch bits 18–23 and bit 25. It also handles
	/// kinds 1, 3, 8, 9, 10 and 14, and kinds 3, 9, 10 and 14 name themselves as their own
	/// follow-up. invalidateDisplay is true only when something changed and the state is not
	/// hidden.
	/// </summary>
	public bool AdvanceStateDetailed(ChangeKind change,out ChangeKind followUp,out bool invalidate,out bool invalidateDisplay)
	{
		followUp=(ChangeKind)0;
		bool changed;
		switch(change)
		{
		case (ChangeKind)1:
			// Sets bits 4, 5, 16 and 17 directly, bypassing MarkPending's masking, and always
			// reports a change.
			bits|=(ElementFlagBits)196656u;
			// A nested Picture's parent redraws it as a child.
			followUp=(ChangeKind)3;
			changed=true;
			break;
		case (ChangeKind)2:
			followUp=(ChangeKind)3;
			// Requests bits 4, 5 and 25, where the plain version requests bits 4, 5 and 24.
			changed=MarkPending((ElementFlagBits)33554480u);
			break;
		case (ChangeKind)6:
		case (ChangeKind)7:
			followUp=(ChangeKind)10;
			changed=ResetPathPending();
			break;
		case (ChangeKind)4:
		case (ChangeKind)5:
			followUp=(ChangeKind)9;
			changed=ResetPathPending();
			break;
		case (ChangeKind)8:
			followUp=(ChangeKind)9;
			changed=MarkChildPending();
			break;
		case (ChangeKind)11:
			EnterPrimaryModeDetailed();
			changed=false;
			break;
		case (ChangeKind)12:
			LeavePrimaryModeDetailed();
			changed=false;
			break;
		case (ChangeKind)13:
			followUp=(ChangeKind)14;
			changed=SelectDetailed();
			break;
		case (ChangeKind)15:
			changed=DeselectDetailed();
			break;
		case (ChangeKind)16:
			followUp=(ChangeKind)10;
			changed=EnableDetailed();
			break;
		case (ChangeKind)17:
			followUp=(ChangeKind)10;
			changed=DisableDetailed();
			break;
		case (ChangeKind)3:
			followUp=(ChangeKind)3;
			changed=MarkPending((ElementFlagBits)16777264u);
			break;
		case (ChangeKind)10:
			followUp=(ChangeKind)10;
			changed=MarkPending((ElementFlagBits)285229091u);
			break;
		case (ChangeKind)9:
			followUp=(ChangeKind)9;
			changed=MarkPending((ElementFlagBits)285229091u);
			break;
		case (ChangeKind)14:
			followUp=(ChangeKind)14;
			changed=MarkPending((ElementFlagBits)1u);
			break;
		default:
			throw new InvalidOperationException("Unknown Element change");
		}
		invalidate=(changed&&!IsPinned()&&!IsPrimaryMode());
		invalidateDisplay=(changed&&!IsHidden());
		return changed;
	}
	/// <summary>
	/// Returns false when already selected. Otherwise it sets bits 0 and 30 and clears bit 6,
	/// unless the state is disabled or in primary mode. The masks applied to cleared are the
	/// complements of what Disable and EnterPrimaryMode set, so bit 6 stays while either state
	/// still sets it.
	/// </summary>
	private bool Select()
	{
		if(IsSelected())
		{
			return false;
		}
		ElementFlagBits cleared=(ElementFlagBits)64u;
		if(!IsEnabled())
		{
			cleared&=(ElementFlagBits)4143968319u;
		}
		if(IsPrimaryMode())
		{
			cleared&=(ElementFlagBits)4227856447u;
		}
		bits=(ElementFlagBits)((uint)(bits|(ElementFlagBits)1u|(ElementFlagBits)1073741824u)&~(uint)cleared);
		return true;
	}
	/// <summary>
	/// Also sets bit 12 and clears bit 18, under the same disabled and primary-mode exceptions,
	/// using the detailed masks.
	/// </summary>
	private bool SelectDetailed()
	{
		if(IsSelected())
		{
			return false;
		}
		ElementFlagBits cleared=(ElementFlagBits)262208u;
		if(!IsEnabled())
		{
			cleared&=(ElementFlagBits)4110676031u;
		}
		if(IsPrimaryMode())
		{
			cleared&=(ElementFlagBits)4219729983u;
		}
		bits=(ElementFlagBits)((uint)(bits|(ElementFlagBits)4097u|(ElementFlagBits)1073741824u)&~(uint)cleared);
		return true;
	}
	private bool Deselect()
	{
		if(!IsSelected())
		{
			return false;
		}
		// Clears bit 30 (mask 3221225471 is every bit but 30) and sets bit 6. The detailed version
		// also sets bit 18.
		bits=(ElementFlagBits)((bits|(ElementFlagBits)64u)&(ElementFlagBits)3221225471u);
		return false;
	}
	private bool DeselectDetailed()
	{
		if(!IsSelected())
		{
			return false;
		}
		bits=(ElementFlagBits)((bits|(ElementFlagBits)262208u)&(ElementFlagBits)3221225471u);
		return false;
	}
	/// <summary>
	/// Sets bits 0, 1, 4, 5 and 24 and clears bits 6–11, 26 and 27. It keeps bit 6 when the state
	/// is not selected, and keeps bits 6–10 and 26 in primary mode, because Deselect and
	/// EnterPrimaryMode set those bits.
	/// </summary>
	private bool Enable()
	{
		if(IsEnabled())
		{
			return false;
		}
		ElementFlagBits cleared=(ElementFlagBits)201330624u;
		if(!IsSelected())
		{
			cleared&=(ElementFlagBits)4294967231u;
		}
		if(IsPrimaryMode())
		{
			cleared&=(ElementFlagBits)4227856447u;
		}
		bits=(ElementFlagBits)((uint)(bits|(ElementFlagBits)16777267u)&~(uint)cleared);
		return true;
	}
	/// <summary>
	/// Same scheme as Enable, with the wider detailed set and clear masks and the matching
	/// exceptions.
	/// </summary>
	private bool EnableDetailed()
	{
		if(IsEnabled())
		{
			return false;
		}
		ElementFlagBits cleared=(ElementFlagBits)217878472u;
		if(!IsSelected())
		{
			cleared&=(ElementFlagBits)4294705087u;
		}
		if(IsPrimaryMode())
		{
			cleared&=(ElementFlagBits)4219729983u;
		}
		bits=(ElementFlagBits)((uint)(bits|(ElementFlagBits)33779747u)&~(uint)cleared);
		return true;
	}
	private bool Disable()
	{
		if(!IsEnabled())
		{
			return false;
		}
		// Sets bits 6–11, 24 and 27. The detailed version sets bits 6–11, 18–23, 25 and 27.
		bits|=(ElementFlagBits)150998976u;
		return true;
	}
	private bool DisableDetailed()
	{
		if(!IsEnabled())
		{
			return false;
		}
		bits|=(ElementFlagBits)184291264u;
		return true;
	}
	/// <summary>
	/// Sets bits 6–10 and 26 and mode bit 0. It returns early when already in primary mode, so a
	/// repeated call sets nothing. The detailed version also sets bits 18–22.
	/// </summary>
	private void EnterPrimaryMode()
	{
		if(IsPrimaryMode())
		{
			return;
		}
		bits|=(ElementFlagBits)67110848u;
		modes|=(ElementModeBits)1;
	}
	private void EnterPrimaryModeDetailed()
	{
		if(IsPrimaryMode())
		{
			return;
		}
		bits|=(ElementFlagBits)75237312u;
		modes|=(ElementModeBits)1;
	}
	/// <summary>
	/// Clears bits 6–10, bit 26 and mode bit 0. It keeps bits 6–10 when disabled and bit 6 when not
	/// selected, because Disable and Deselect set those bits.
	/// </summary>
	private void LeavePrimaryMode()
	{
		if(!IsPrimaryMode())
		{
			return;
		}
		ElementFlagBits cleared=(ElementFlagBits)67110848u;
		if(!IsEnabled())
		{
			cleared&=(ElementFlagBits)4143968319u;
		}
		if(!IsSelected())
		{
			cleared&=(ElementFlagBits)4294967231u;
		}
		bits=(ElementFlagBits)((uint)bits&~(uint)cleared);
		modes&=(ElementModeBits)254;
	}
	private void LeavePrimaryModeDetailed()
	{
		if(!IsPrimaryMode())
		{
			return;
		}
		ElementFlagBits cleared=(ElementFlagBits)75237312u;
		if(!IsEnabled())
		{
			cleared&=(ElementFlagBits)4110676031u;
		}
		if(!IsSelected())
		{
			cleared&=(ElementFlagBits)4294705087u;
		}
		bits=(ElementFlagBits)((uint)bits&~(uint)cleared);
		modes&=(ElementModeBits)254;
	}
	private bool ResetPathPending()
	{
		// Clears bits 3 and 15 first. The return value counts only bits newly set by MarkPending,
		// so a call that only clears returns false.
		bits&=(ElementFlagBits)4294934519u;
		return MarkPending((ElementFlagBits)302215203u);
	}
	private bool MarkChildPending()
	{
		ElementFlagBits pending;
		// While bit 13 is clear, only bits 1, 3, 14 and 15 are requested; otherwise the request
		// matches ResetPathPending's.
		if((bits&(ElementFlagBits)8192u)==(ElementFlagBits)0)
		{
			pending=(ElementFlagBits)49162u;
		}
		else
		{
			pending=(ElementFlagBits)302215203u;
		}
		return MarkPending(pending);
	}
	/// <summary>
	/// Drops requested bits that are blocked by bits 6–11 or by bit 26, then sets the rest. It
	/// returns true only when a newly set bit is among bits 0–5, 24, 25 or 28. Example: with bits 5
	/// and 10 set, a request for bits 4, 5 and 24 loses bit 4 to bit 10, finds bit 5 already set,
	/// adds bit 24 and returns true.
	/// </summary>
	private bool MarkPending(ElementFlagBits requested)
	{
		requested=(ElementFlagBits)((uint)requested&~(uint)(SuppressedBits(bits)|ErrorSpreadBits(bits)));
		ElementFlagBits added=(bits^requested)&requested;
		if((uint)added==0u)
		{
			return false;
		}
		bits|=added;
		return HasAny(added,(ElementFlagBits)318767167u);
	}
	/// <summary>
	/// The result keeps this value's bits and adds the other's bits 12–17 shifted onto 0–5 and its
	/// bit 25 shifted onto 24. It then clears this value's blocked bits, the other's bits 18–23
	/// mapped onto 0–5, bit 24 when either side has bit 26, and bits 28–31. Bit 30 comes back only
	/// when both sides have it.
	/// </summary>
	public ElementFlags Merge(ElementFlags other)
	{
		ElementFlagBits otherBits=other.bits;
		return new ElementFlags((ElementFlagBits)((uint)(bits|PropagatedBits(otherBits))&~(uint)(SuppressedBits(bits)|ChildDetailBits(otherBits)|ErrorBits(otherBits|bits)|(ElementFlagBits)4026531840u)|(uint)(bits&otherBits&(ElementFlagBits)1073741824u)));
	}
	/// <summary>
	/// Like Merge, but it copies the other's bits 12–26 as they stand, and it clears both bit 24
	/// and bit 25 when either side has bit 26.
	/// </summary>
	public ElementFlags Blend(ElementFlags other)
	{
		ElementFlagBits otherBits=other.bits;
		return new ElementFlags((ElementFlagBits)((uint)(bits|otherBits&(ElementFlagBits)134213632u|ChildDirtyBitsLight(otherBits))&~(uint)(SuppressedBits(bits)|ChildDetailBits(otherBits)|ErrorSpreadBits(otherBits|bits)|(ElementFlagBits)4026531840u)|(uint)(bits&otherBits&(ElementFlagBits)1073741824u)));
	}
	public ElementFlags Intersect(ElementFlags other)
	{
		ElementFlagBits otherBits=other.bits;
		// Adds only the other's bits 12–17 shifted onto 0–5. It leaves bits 28–31 as this value
		// has them.
		return new ElementFlags((ElementFlagBits)((uint)(bits|ChildDirtyBits(otherBits))&~(uint)(SuppressedBits(bits)|ChildDetailBits(otherBits))));
	}
	/// <summary>
	/// Blend without the bit-26 masking and without clearing bits 28–31.
	/// </summary>
	public ElementFlags BlendLight(ElementFlags other)
	{
		ElementFlagBits otherBits=other.bits;
		return new ElementFlags((ElementFlagBits)((uint)(bits|otherBits&(ElementFlagBits)134213632u|ChildDirtyBitsLight(otherBits))&~(uint)(SuppressedBits(bits)|ChildDetailBits(otherBits))));
	}
	public void ClearTransient()
	{
		// Bit 27 is in both clear masks and is moved into bit 26 first. ClearTransient clears bits
		// 0, 3, 12, 15, 24, 25, 27 and 29, and ClearPending clears bits 0, 1, 24, 25, 27 and 29.
		ClearKeepingError((ElementFlagBits)721457161u);
	}
	public void ClearPending()
	{
		ClearKeepingError((ElementFlagBits)721420291u);
	}
	private void ClearKeepingError(ElementFlagBits mask)
	{
		if((bits&(ElementFlagBits)134217728u)!=(ElementFlagBits)0)
		{
			bits|=(ElementFlagBits)67108864u;
		}
		ClearBits(mask);
	}
	public void ClearHover()
	{
		// Clears bits 1, 2, 4, 5, 13, 14, 16 and 17.
		ClearBits((ElementFlagBits)221238u);
	}
	public void ClearSelectionBits()
	{
		ClearBits((ElementFlagBits)52u);
	}
	/// <summary>
	/// Always clears mode bit 5, the detached mode, even when no flag bit matched the mask.
	/// </summary>
	private void ClearBits(ElementFlagBits mask)
	{
		if((bits&mask)!=(ElementFlagBits)0)
		{
			bits=(ElementFlagBits)((uint)bits&~(uint)mask);
		}
		modes&=(ElementModeBits)223;
	}
	private void SetBits(ElementFlagBits mask,bool value)
	{
		if(value)
		{
			bits|=mask;
		}
		else
		{
			bits=(ElementFlagBits)((uint)bits&~(uint)mask);
		}
	}
	private void SetModeBits(ElementModeBits mask,bool value)
	{
		if(value)
		{
			modes|=mask;
		}
		else
		{
			// The complement is cut back to a byte, so only the mode byte's eight bits are
			// involved.
			modes=(ElementModeBits)((byte)modes&(byte)~(byte)mask);
		}
	}
	/// <summary>
	/// Requires every bit of the mask; for single-bit masks this is the same as HasAny.
	/// </summary>
	private bool HasAll(ElementFlagBits mask)=>(bits&mask)==mask;
	/// <summary>
	/// Bits 24–26 appear under their A or D labels. The mode labels are appended without a trailing
	/// space, so adjacent ones run together.
	/// </summary>
	public override string ToString()
	{
		StringBuilder text=new StringBuilder("A: ");
		if(HasAll((ElementFlagBits)1u))
		{
			text.Append("Hp ");
		}
		if(HasAll((ElementFlagBits)2u))
		{
			text.Append("Pb ");
		}
		if(HasAll((ElementFlagBits)4u))
		{
			text.Append("Ppb ");
		}
		if(HasAll((ElementFlagBits)8u))
		{
			text.Append("Spb ");
		}
		if(HasAll((ElementFlagBits)16777216u))
		{
			text.Append("Er ");
		}
		if(HasAll((ElementFlagBits)33554432u))
		{
			text.Append("Ea ");
		}
		if(HasAll((ElementFlagBits)16u))
		{
			text.Append("Pr ");
		}
		if(HasAll((ElementFlagBits)32u))
		{
			text.Append("Dr ");
		}
		text.Append(" D: ");
		if(HasAll((ElementFlagBits)64u))
		{
			text.Append("Hp ");
		}
		if(HasAll((ElementFlagBits)128u))
		{
			text.Append("Pb ");
		}
		if(HasAll((ElementFlagBits)256u))
		{
			text.Append("Ppb ");
		}
		if(HasAll((ElementFlagBits)512u))
		{
			text.Append("Spb ");
		}
		if(HasAll((ElementFlagBits)67108864u))
		{
			text.Append("Er ");
		}
		if(HasAll((ElementFlagBits)1024u))
		{
			text.Append("Pr ");
		}
		if(HasAll((ElementFlagBits)2048u))
		{
			text.Append("Dr ");
		}
		text.Append(" C: ");
		if(HasAll((ElementFlagBits)4096u))
		{
			text.Append("Hp ");
		}
		if(HasAll((ElementFlagBits)8192u))
		{
			text.Append("Pb ");
		}
		if(HasAll((ElementFlagBits)16384u))
		{
			text.Append("Ppb ");
		}
		if(HasAll((ElementFlagBits)32768u))
		{
			text.Append("Spb ");
		}
		if(HasAll((ElementFlagBits)65536u))
		{
			text.Append("Pr ");
		}
		if(HasAll((ElementFlagBits)131072u))
		{
			text.Append("Dr ");
		}
		text.Append(" CD: ");
		if(HasAll((ElementFlagBits)262144u))
		{
			text.Append("Hp ");
		}
		if(HasAll((ElementFlagBits)524288u))
		{
			text.Append("Pb ");
		}
		if(HasAll((ElementFlagBits)1048576u))
		{
			text.Append("Ppb ");
		}
		if(HasAll((ElementFlagBits)2097152u))
		{
			text.Append("Spb ");
		}
		if(HasAll((ElementFlagBits)4194304u))
		{
			text.Append("Pr ");
		}
		if(HasAll((ElementFlagBits)8388608u))
		{
			text.Append("Dr ");
		}
		text.Append(" O: ");
		if(HasAll((ElementFlagBits)134217728u))
		{
			text.Append("Dfe ");
		}
		if(IsLocked())
		{
			text.Append("Ib ");
		}
		if(IsPinned())
		{
			text.Append("Pdl ");
		}
		if(IsHidden())
		{
			text.Append("Dul ");
		}
		if(IsSelected())
		{
			text.Append("En ");
		}
		if(IsPrimaryMode())
		{
			text.Append("Sh ");
		}
		if(IsTertiaryMode())
		{
			text.Append("Fil");
		}
		if(IsQuaternaryMode())
		{
			text.Append("Edg");
		}
		if(IsSecondaryModeChecked())
		{
			text.Append("Cls");
		}
		if(IsOverlayMode())
		{
			text.Append("Cnt");
		}
		if(IsDetachedMode())
		{
			text.Append("InDisplay");
		}
		return text.ToString();
	}
	/// <summary>
	/// Ignores both the format and the provider.
	/// </summary>
	string IFormattable.ToString(string format,IFormatProvider formatProvider)=>ToString();
}
