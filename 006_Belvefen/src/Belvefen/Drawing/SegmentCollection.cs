namespace Belvefen.Drawing {
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Globalization;
    using Belvefen.Collections;
    using Belvefen.Drawing.Design;

    [Editor("Belvefen.Drawing.Design.SegmentCollectionEditor, Belvefen.Drawing.Design, Version=11.8.18912.1638, Culture=neutral, PublicKeyToken=81f0619c9a6f826c", typeof(UITypeEditor))]
    [TypeConverter(typeof(SegmentCollectionConverter))]
    public sealed class SegmentCollection: IAnchorPointCollection, ICollection {
        private readonly PathPointCollection points;
        /// <summary>
        /// Maps segment index to point index. For the points Start, Control1, Control2, EndBezier,
        /// EndLine the map is 0, 3, 4, and the segment count is 3. Its length follows the point
        /// list's capacity, so entries past the count hold stale values.
        /// </summary>
        private int[] indexConvertor;
        /// <summary>
        /// True means the map and count are stale and the next Update rebuilds them. Every path
        /// that changes the number of points must set it, or indexing reads wrong points.
        /// </summary>
        private bool indexandconvertornottocompute=false;
        private int _count;
       
        internal SegmentCollection(PathPointCollection points) {
            this.points = points;
            // Forces the first build so that indexConvertor is allocated before anything uses it.
            indexandconvertornottocompute = true;
            Update ();
            
            
        }
        
        // **********************************
        // IAnchorPointCollection Implementation
        // **********************************
        
        public int Count {
            get {
                Update();
                return _count;
            }
        }
        private int[] GetConvertor() {
            Update ();
            return indexConvertor;
        }
        
        public Segment this[int index] {
            get {
                if(index<0 || index>=Count) {
                    throw new ArgumentOutOfRangeException("index",index,"Index cannot be negative and must be smaller than Count.");
                }
                // A Bezier segment's index maps to its EndBezier point, so its two control points
                // sit at internalIndex-2 and internalIndex-1.
                int internalIndex=GetConvertor()[index];
                PathPoint point=points[internalIndex];
                
                switch(point.Type) {
                    case PointType.Start:
                        return new Segment(point.Point);
                    case PointType.Control1:
                    case PointType.Control2:
                        throw new InvalidOperationException(
                            string.Format(
                            CultureInfo.CurrentUICulture,
                            "Invalid PointType {0} at index {1} of PointCollection. Expected Start, EndLine, or EndBezier.",
                            point.Type, 
                            internalIndex));
                    case PointType.EndLine:
                        return new Segment(point.Point,point.Closed);
                    case PointType.EndBezier:
                        // An EndBezier point needs two earlier points to hold its controls, so it
                        // cannot sit at point index 0 or 1.
                        if(internalIndex<2) {
                            throw new InvalidOperationException(
                                string.Format(
                                CultureInfo.CurrentUICulture,
                                "Bezier end point without control points at index {0} of PointCollection.",
                                internalIndex));
                        }
                        
                        PathPoint control1=points[internalIndex-2];
                        PathPoint control2=points[internalIndex-1];
                        
                        if(control1.Type!=PointType.Control1) {
                            throw new InvalidOperationException(string.Format(
                                CultureInfo.CurrentUICulture,
                                "Invalid PointType {0} at index {1} of PointCollection. Expected PointType.Control1.", 
                                control1.Type,
                                internalIndex-2));
                        }
                        if(control2.Type!=PointType.Control2) {
                            throw new InvalidOperationException(string.Format(
                                CultureInfo.CurrentUICulture,
                                "Invalid PointType {0} at index {1} of PointCollection. Expected PointType.Control2.", 
                                control2.Type,
                                internalIndex-1));
                        }
                        
                        return new Segment(control1.Point,control2.Point,point.Point,point.Closed);
                    default:
                        throw new InvalidOperationException(
                            string.Format(
                            CultureInfo.CurrentUICulture,
                            "Unknown PointType at index {0} of PointCollection",internalIndex));
                }
            }
            set {
				bool rebuild;
                // Only a real change refreshes bounds. The map is rebuilt only when the number of
                // points changed.
                if (TrySetSegment(index, value, out rebuild)) { // TrySetSegment returns false when new value is equal to current
					MarkIndexDirty(rebuild);
				}
            }
        }
		
		
		// only internally used
		internal bool TrySetSegment(int index, Segment value, out bool rebuild) {
			rebuild = false;
			// Reading the old segment also checks the index range and validates the stored points.
			Segment oldSegment=this[index];
			if(oldSegment==value) {
				return false;
			}
			int internalIndex=GetConvertor()[index];
			PathPoint point;
			
			switch(value.Type) {
				case SegmentType.Start:
					point=new PathPoint(value.Point,PointType.Start);
					
					if(oldSegment.Type==SegmentType.Bezier) {
						// The higher index is removed first so that the lower one is still valid.
						// The end point then shifts down by two.
						points.RemoveAt(internalIndex-1);
						points.RemoveAt(internalIndex-2);
						internalIndex-=2;
						rebuild = true;
					}
					
					points.Replace(internalIndex,point);
					break;
				case SegmentType.Line:
					point=new PathPoint(value.Point,PointType.EndLine,value.Closed);
					
					if(oldSegment.Type==SegmentType.Bezier) {
						points.RemoveAt(internalIndex-1);
						points.RemoveAt(internalIndex-2);
						internalIndex-=2;
						rebuild = true;
					}
					
					points.Replace(internalIndex,point);
					break;
				case SegmentType.Bezier:
					PathPoint control1=new PathPoint(value.Control1,PointType.Control1);
					PathPoint control2=new PathPoint(value.Control2,PointType.Control2);
					point=new PathPoint(value.Point,PointType.EndBezier,value.Closed);
					
					if(oldSegment.Type==SegmentType.Bezier) {
						points.Replace(internalIndex-2,control1);
						points.Replace(internalIndex-1,control2);
					} else {
						// The controls go before the end point, which moves the end point up by
						// two, to internalIndex+2.
						points.Insert(internalIndex,control1);
						points.Insert(internalIndex+1,control2);
						internalIndex+=2;
						rebuild = true;
					}
					
					points.Replace(internalIndex,point);
					break;
				default:
					throw new ArgumentOutOfRangeException("value","Unknown SegmentType.");
			}
			return true;
		}

		private void Update() {
			if(!indexandconvertornottocompute) {
				return;
			}
			// The map is sized to the point capacity, which is at least the segment count, so it
			// only grows.
			if(indexConvertor==null || indexConvertor.Length < points.Capacity) {
				indexConvertor=new int[points.Capacity];
			}
			
			int index=0;
			for(int i=0;i<points.Count;i++) {
				PathPoint point=points[i];

				switch(point.Type) {
					case PointType.Control1:
					case PointType.Control2:
						break;
					case PointType.Start:
					case PointType.EndLine:
					case PointType.EndBezier:
						indexConvertor[index++]=i;
						break;
					default:
						throw new InvalidOperationException("Unknown PointType.");
				}
			}
			// Every point that is not a control counts as one segment.
			_count=index;
			indexandconvertornottocompute=false;
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Segment First {
			get {
				if(Count>0) {
					return this[0];
				}
				return Segment.Empty;
			}
			set {
				if(Count<1) {
					throw new InvalidOperationException("SegmentCollection is empty.");
				}
				this[0]=value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Segment Last {
			get {
				if(Count>0) {
					return this[Count-1];
				}
				return Segment.Empty;
			}
			set {
				if(Count<1) {
					throw new InvalidOperationException("SegmentCollection is empty.");
				}
				this[Count-1]=value;
			}
		}
		
		
		/// <summary>
		/// Copies all slements to the destination
		/// </summary>
		/// <remarks>The destination is optimized for add operations. <b>Do not</b> insert
		/// or delete into the destination!</remarks>
		/// <param name="destination">The destination <see cref="SegmentCollection"/>.</param>
		public void CopyTo(SegmentCollection destination) {
			Check.ArgumentNotNull(destination, "destination");
			// Clears the destination, then appends through QuickAdd without per-item invalidation.
			// The finally block rebuilds the map even if an append throws.
			try {
				destination.ExClear();
				// ExClear leaves the index marked dirty. Update resets _count to zero, which
				// QuickAdd uses as its running index.
				destination.Update();
				foreach(Segment element in this) {
					destination.QuickAdd(element);
				}
			}
			finally {
				destination.MarkIndexDirty(true);
			}
		}
		
		/// <summary>
		/// Appends a <see cref="Segment"/> to the end of the <see cref="SegmentCollection"/>.
		/// </summary>
		/// <param name="segment">The <see cref="Segment"/> to be appended to the end of the <see cref="SegmentCollection"/>.</param>
		/// <returns>The zero-based index of the <see cref="Segment"/> added.</returns>
		public int Add(Segment segment) {
			// QuickAdd relies on _count being current, so the map has to be fresh before the
			// append.
			Update();
			try {
				return QuickAdd(segment);
			}
			finally {
				MarkIndexDirty(true);
			}
		}
		
		private int QuickAdd(Segment segment) {
			// Returns the segment index. Only _count is kept up to date here, not indexConvertor,
			// so callers must mark the index dirty afterwards.
			int result=_count;
			
			PathPoint point;

			switch(segment.Type) {
				case SegmentType.Start:
					point=new PathPoint(segment.Point,PointType.Start);
					break;
				case SegmentType.Line:
					point=new PathPoint(segment.Point,PointType.EndLine,segment.Closed);
					break;
				case SegmentType.Bezier:
					PathPoint control1=new PathPoint(segment.Control1,PointType.Control1);
					PathPoint control2=new PathPoint(segment.Control2,PointType.Control2);
					point=new PathPoint(segment.Point,PointType.EndBezier,segment.Closed);
					points.Add(control1);
					points.Add(control2);
					break;
				default:
					throw new ArgumentOutOfRangeException("segment","Unknown SegmentType.");
			}
			
			points.Add(point);
			_count++;
			return result;
		}
		
		/// <summary>
		/// Appends a array <see cref="Segment"/> to the end of the <see cref="SegmentCollection"/>.
		/// </summary>
		/// <param name="segments">The <see cref="Segment"/>s to be appended to the end of the <see cref="SegmentCollection"/>.</param>
		public void AddRange(Segment[] segments) {
			Check.ArgumentNotNull(segments, "segments");
			// An empty array returns early, so the bounds are not revalidated.
			if(segments.Length==0) {
				return;
			}
			Update();
			try {
				foreach(Segment segment in segments) {
					QuickAdd(segment);
				}
			}
			finally {
				MarkIndexDirty(true);
			}
		}

		/// <summary>
		/// Removes the <see cref="Segment"/> at a specified index from the <see cref="SegmentCollection"/>.
		/// </summary>
		public void RemoveAt(int index) {
			Segment segment=this[index];
			
			int internalIndex=GetConvertor()[index];
			
			try {
				switch(segment.Type) {
					case SegmentType.Start:
						points.RemoveAt(internalIndex);
						break;
					case SegmentType.Line:
						points.RemoveAt(internalIndex);
						break;
					case SegmentType.Bezier:
						points.RemoveAt(internalIndex);
						// Removal runs from the highest index down, taking the end point and then
						// control2 and control1, so each index is still valid when it is used.
						// Afterwards internalIndex points at where control1 used to be.
						points.RemoveAt(internalIndex-1);
						points.RemoveAt(internalIndex-2);
						internalIndex-=2;
						break;
					default:
						throw new InvalidOperationException("Unknown SegmentType.");
				}
				// A removed segment that closed the figure hands its closing flag to the point
				// before it. A Start point is skipped because a start point cannot carry the
				// closed flag.
				if(segment.Closed && internalIndex>0) {
					PathPoint prev=points[internalIndex-1];
					if(prev.Type!=PointType.Start) { // Start ohne Linie!
						prev.Closed=true;
						points.Replace(internalIndex-1,prev);
					}
				}
			}
			finally {
				MarkIndexDirty(true);
			}
		}
		
		/// <summary>
		/// Removes the last <see cref="Segment"/> from the <see cref="SegmentCollection"/>.
		/// </summary>
		public void RemoveLast() {
			RemoveAt(Count-1);
		}
		
		/// <summary>
		/// Inserts an element into the SegmentCollection at the specified <paramref name="index"/>.
		/// </summary>
		/// <param name="index">The zero-based index at which <paramref name="segment"/> should be inserted.</param>
		/// <param name="segment">The <see cref="Segment"/> to insert.</param>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> is less than zero.
		/// -or- 
		/// <paramref name="index"/> is greater than Count.</exception>
		public void Insert(int index, Segment segment) {
			// Only the upper bound is checked here. A negative index fails later in the indexer.
			Check.Argument(index<=Count,"index");
			int internalIndex;
			if(index==Count) {
				internalIndex=points.Count;
			} else {
				Segment oldSegment=this[index];
				internalIndex=GetConvertor()[index];
				// Inserting before a Bezier segment must land in front of that segment's control
				// points, so its curve stays intact.
				if(oldSegment.Type==SegmentType.Bezier) {
					internalIndex-=2;
				}
			}
			
			PathPoint point;

			switch(segment.Type) {
				case SegmentType.Start:
					point=new PathPoint(segment.Point,PointType.Start);
					points.Insert(internalIndex,point);
					// The Start and Line branches mark the index dirty before they return.
					MarkIndexDirty(true);
					return;
				case SegmentType.Line:
					point=new PathPoint(segment.Point,PointType.EndLine,segment.Closed);
					points.Insert(internalIndex,point);
					MarkIndexDirty(true);
					return;
				case SegmentType.Bezier:
					PathPoint control1=new PathPoint(segment.Control1,PointType.Control1);
					PathPoint control2=new PathPoint(segment.Control2,PointType.Control2);
					point=new PathPoint(segment.Point,PointType.EndBezier,segment.Closed);
					try {
						// Each insert goes in at the same position in reverse order, which leaves
						// control1, control2 and then the end point.
						points.Insert(internalIndex,point);
						points.Insert(internalIndex,control2);
						points.Insert(internalIndex,control1);
					}
					finally {
						MarkIndexDirty(true);
					}
					break;
				default:
					throw new ArgumentOutOfRangeException("segment","Unknown SegmentType.");
			}
			
		}
		
		/// <summary>
		/// Changes the type of the Segment at index.
		/// </summary>
		/// <param name="index">The index of the segment whose type should be changes.</param>
		/// <param name="newType">The new <see cref="SegmentType"/>.</param>
		public void ChangeType(int index, SegmentType newType, bool adjustAdjacentControl) {
			Segment segment=this[index];

			// start points cannot be closed
			if(segment.Type == SegmentType.Start) {
				Figure figure = GetFigure(index);
				
				// in case it's a closed figure, add a new cut point
				if (figure.Closed) {
					int cutIndex = figure.LastIndex + 1;
					figure.Closed = false;
					this.Insert(cutIndex, new Segment(segment.Point, true));
					index = cutIndex;
					
					// a new cut point was added at the end of the figure
					// we have to set 'segment' to our new newly added one
					segment = this[index];
				}
			}

			// A Start segment is never retyped. Re-applying Bezier to a Bezier is allowed, and it
			// recomputes the controls.
			if ((segment.Type == newType && newType != SegmentType.Bezier) || segment.Type==SegmentType.Start) {
				return;
			}
			switch(newType) {
				case SegmentType.Bezier:
					this[index]=CreateBezierSegment(index, adjustAdjacentControl);
					break;
				case SegmentType.Line:
					this[index]=new Segment(segment.Point,segment.Closed);
					break;
				case SegmentType.Start:
					this[index]=new Segment(segment.Point);
					break;
			}
		}
		
		/// <summary>
		/// Builds smooth controls for a segment from the directions of the segments around it. If
		/// there is no segment before it, Check.Operation throws.
		/// </summary>
		private  Segment CreateBezierSegment(int segmentIndex, bool adjustAdjacentControl) {
			Segment segment=this[segmentIndex];
			Figure figure=GetFigure(segmentIndex);
			
			Check.Operation(figure.HasSegmentBefore(segmentIndex));
			
			Vector point=segment.Point;
			Vector beforeDirection = Vector.Empty;
			Vector afterDirection = Vector.Empty;
			Vector control1=Vector.Empty;
			
			bool control1Determined=false;
			bool control2Determined=false;
			Vector prevPoint=point;
			
			int prevSegmentIndex=figure.SegmentIndexBefore(segmentIndex);
			Segment prevSegment=this[prevSegmentIndex];
			Vector prevControl=prevSegment.Point;

			Vector prevVector=prevControl;


			control1=figure.VectorBefore(segmentIndex);
			if(figure.HasSegmentBefore(prevSegmentIndex)) {
				beforeDirection=figure.VectorBefore(prevSegmentIndex);
			}

			if(prevSegment.Type==SegmentType.Bezier) {
				// Continues the previous curve's tangent through the shared point so the join
				// stays smooth.
				prevVector=prevControl+PowerSort(prevSegment.Control2-prevControl,control1);
				control1Determined=true;
			}

			if (figure.HasSegmentAfter(segmentIndex)) {
				afterDirection=figure.VectorAfter(segmentIndex);
				Segment nextSegment=this[figure.SegmentIndexAfter(segmentIndex)];
				if (nextSegment.Type==SegmentType.Bezier) {
					// If adjustAdjacentControl is set, the next curve's first control is aligned
					// to the bisector of the incoming and outgoing directions, and its second
					// control is mirrored around the next point.
					if (adjustAdjacentControl && !control1.IsEmpty && !afterDirection.IsEmpty) {
						Vector normalBefore = control1.Normal;
						Vector normalAfter=afterDirection.Normal;
						Vector bisector = (normalBefore+normalAfter).Normal;
						if (bisector.IsEmpty) {
							bisector = normalBefore.Perpendicular;
						}
						nextSegment.Control1=point+PowerSort(-bisector,afterDirection);
						Vector nextPoint=point + afterDirection;
						nextSegment.Control2=nextPoint+PowerSort(-(nextSegment.Control2-nextPoint),afterDirection);
						this[figure.SegmentIndexAfter(segmentIndex)]=nextSegment;
					}
					
					Vector vec=nextSegment.Control1-point;
					prevPoint=point+PowerSort(vec,control1);
					
					control2Determined=true;
					
				}

			}
			if(!control1Determined && ! beforeDirection.IsEmpty&& !control1.IsEmpty) {
				prevVector=prevControl+PowerSort(-beforeDirection,control1);
				control1Determined=true;
			}
			
			if (!control2Determined && !afterDirection.IsEmpty && !control1.IsEmpty) {
				prevPoint=point+PowerSort(afterDirection,control1);
				control2Determined=true;
			}
			
			// Falls back to a symmetric arc over the chord when there is no neighbour direction to
			// follow.
			if (!control1Determined && !control2Determined) {
				if(!control1.IsEmpty) {
					GetCurve(point-control1,point,out prevVector,out prevPoint);
					control1Determined=true;
					control2Determined=true;
				}
			}
			else if(control1Determined && !control2Determined) {
				if (!control1.IsEmpty) {
					prevPoint=GetPointRelativeTo(prevControl,point,prevVector);
					control2Determined=true;
				}
			}
			else if(!control1Determined && control2Determined && !control1.IsEmpty) {
				prevVector=GetPointRelativeTo(point,prevControl,prevPoint);
				control1Determined=true;
			}
			return new Segment(prevVector,prevPoint,point,segment.Closed);
		}
		
		/// <summary>
		/// Returns a handle that points opposite to direction and whose length scales with
		/// reference. The factor 0.5522848 is the cubic Bezier constant for a quarter circle. The
		/// result is never shorter than one third of the reference, and a backwards direction uses
		/// the full factor.
		/// </summary>
		private static Vector PowerSort(Vector direction, Vector reference) {
			Vector normal=-direction.Normal;
			Vector referenceNormal=reference.Normal;
			Vector perpendicular=referenceNormal.Perpendicular;
			double dot=normal.Dot(referenceNormal);
			double factor=Math.Abs(normal.Dot(perpendicular));
			if(dot<0d) {
				factor=1d;
			}
			if(factor*0.5522847771644592<0.3333333432674408) {
				return normal*0.33333334f*reference.Length;
			}
			return normal*factor*0.5522848f*reference.Length;
		}
		
		/// <summary>
		/// Places both controls 0.5522848 of the way toward an apex that lies half a chord to the
		/// side of the midpoint. For start (0,0) and end (2,0), half is (1,0) and the apex is the
		/// midpoint plus half.Perpendicular.
		/// </summary>
		private static void GetCurve(Vector start, Vector end, out Vector control1, out Vector control2) {
			Vector half=(end-start)/2f;
			Vector apex=start+half+half.Perpendicular;
			control1=start+(apex-start)*0.5522848f;
			control2=end+(apex-end)*0.5522848f;
		}
		
		/// <summary>
		/// Mirrors point, taken relative to origin, so the result lands near target, with the
		/// along-axis part always pointing back toward origin.
		/// </summary>
		private static Vector GetPointRelativeTo(Vector origin, Vector target, Vector point) {
			Vector offset=point-origin;
			Vector axis=(target-origin).Normal;
			Vector perpendicular=axis.Perpendicular;
			double along=offset.Dot(axis);
			double across=offset.Dot(perpendicular);
			return target-Math.Abs(along)*axis+across*perpendicular;
		}
		
		/// <summary>
		/// Returns the <see cref="Figure"/> at the given index.
		/// </summary>
		/// <param name="index">The index of a <see cref="Segment"/> in <see cref="SegmentCollection"/>.</param>
		/// <returns>a <see cref="Figure"/>-object that contains the index of the figure and the type.</returns>
		public Figure GetFigure(int index) {
			// An empty collection gives a figure at 0 instead of throwing.
			if (Count == 0) {
				return new Figure(this, 0);
			}
			Check.Argument(index >= 0 && index < Count, "index");
			return new Figure(this, index);
		}
		
		/// <summary>
		/// Removes all elements from the <see cref="SegmentCollection"/>.
		/// </summary>
		public void Clear() {
			ExClear();
			MarkIndexDirty(true);
		}
		
		private void ExClear() {
			points.Clear();
			// indexConvertor must already be allocated, which the constructor's Update guarantees.
			Array.Clear(indexConvertor,0,indexConvertor.Length);
			_count=0;
			indexandconvertornottocompute=true;
		}
		

		
		/// <summary>
		/// Performs the translation given by the numbers in <paramref name="offset"/> on the elements
		/// of this <see cref="SegmentCollection"/>.
		/// </summary>
		public void Translate(Vector offset) {
			Update();
			points.Translate(offset);
			// Transforms move points but never add or remove them, so the map stays valid after
			// the refresh.
			indexandconvertornottocompute=false;
		}
		
		/// <summary>
		/// Scales the elements of this <see cref="SegmentCollection"/>
		/// with the parameter specified in <paramref name="scalingTranslation"/>.
		/// </summary>
		/// <param name="scalingTranslation">The scaling factors.</param>
		public void Scale(ScalingTranslation scalingTranslation) {
			Update();
			points.Scale(scalingTranslation);
			indexandconvertornottocompute=false;
		}
		
		public void Transform(FMatrix matrix) {
			Update();
			points.Transform(matrix);
			indexandconvertornottocompute=false;
		}
		
		/// <summary>
		/// Reverses the order of the Segments. The first Segment is now the last one, while the
		/// last Segment is now the first; all segments in between get their directions reversed and their order reversed, too.
		/// </summary>
		public void Reverse() {
			// The points report the change themselves, which also rebuilds the index for the new
			// order.
			points.Reverse();
		}
		
		/// <summary>
		/// Returns true when the Segment in the <paramref name="index"/> position has a control
		/// point in its direction.
		/// 
		/// </summary>
		/// <param name="index">The index of the Segment in question.</param>
		/// <returns>True if the Segment at the given index has a control point.</returns>
		public bool HasControlPointBefore(int index) {
			if (index < 0 || index >= Count) {
				return false;
			}
			return GetFigure(index).HasControlPointBefore(index);
		}
		
		/// <summary>
		/// Returns true when the Segment at index has a control point after it.
		/// </summary>
		/// <param name="index">The index of the Segment in question.</param>
		/// <returns>True if the Segment at the given index has a control point.</returns>
		public bool HasControlPointAfter(int index) {
			if (index < 0 || index >= Count) {
				return false;
			}
			return GetFigure(index).HasControlPointAfter(index);
		}
		
		/// <summary>
		/// Returns the control point before the Segment in the <paramref name="index"/> position.
		/// </summary>
		/// <param name="index">The index of the Segment in question.</param>
		/// <returns>The control point before the segment at the given index.</returns>
		public Vector GetControlPointBefore(int index) {
			return GetFigure(index).GetControlPointBefore(index);
		}
		
		/// <summary>
		/// Returns the control point after the Segment in the <paramref name="index"/> position.
		/// </summary>
		/// <param name="index">The index of the Segment in question.</param>
		/// <returns>The control point after the segment at the given index.</returns>
		public Vector GetControlPointAfter(int index) {
			return GetFigure(index).GetControlPointAfter(index);
		}
		
		/// <summary>
		/// Sets the control point before the Segment in the <paramref name="index"/> position.
		/// </summary>
		/// <param name="index">The index of the Segment in question.</param>
		public void SetControlPointBefore(int index, Vector controlPoint) {
			GetFigure(index).SetControlPointBefore(index, controlPoint);
		}
		
		/// <summary>
		/// Sets the control point after the Segment in the <paramref name="index"/> position.
		/// </summary>
		/// <param name="index">The index of the Segment in question.</param>
		public void SetControlPointAfter(int index, Vector controlPoint) {
			GetFigure(index).SetControlPointAfter(index, controlPoint);
		}
		
		/// <summary>
		/// Returns the corrected selected index.
		/// </summary>
		/// <returns>The corrected selected index.</returns>
		public int CorrectedSelection(int selectedIndex) {
			if (Count == 0) {
				return 0;
			}
			if (selectedIndex < 0) {
				selectedIndex = 0;
			} else if (selectedIndex > Count - 1) {
				// Count is at least 1 here, so the conditional always picks Count-1.
				selectedIndex = (Count == 0 ? 0 : Count - 1);
			}
			Figure figure=GetFigure(selectedIndex);
			// In a figure whose end point is tied to its start point, the last segment duplicates
			// the first, so a selection there moves to the first segment.
			if (figure.BoundEndPoint && selectedIndex == figure.LastIndex) {
				selectedIndex=figure.FirstIndex;
			}
			return selectedIndex;
		}
		
		// ***************************
		// Internal and Private Helpers
		// ***************************
		
		internal void MarkIndexDirty(bool invalidate) {
			// Bounds and the cursor path are always revalidated. Only a true argument forces the
			// map to be rebuilt.
			points.Validate(ChangeKind.Bounds|ChangeKind.CursorPath);
			indexandconvertornottocompute=invalidate;
		}
		
		internal void InvalidateIndex() {
			indexandconvertornottocompute=true;
		}
		
		// **************************
		// IAnchorPointCollection implementation
		// **************************
		
		Vector IAnchorPointCollection.this[int index] {
			get {
				return this[index].Point;
			}
			set {
				SetValue(index, value);
			}
		}
		
		Vector IAnchorPointCollection.First {
			get {
				return First.Point;
			}
			set {
				SetValue(0,value);
			}
		}
		
		Vector IAnchorPointCollection.Last {
			get {
				return Last.Point;
			}
			set {
				SetValue(Count-1, value);
			}
		}
		
		int IAnchorPointCollection.Add(Vector point) {
			if(Count==0) {
				return Add(new Segment(point));
			}
			// A closed last segment passes its closed flag to the new point, so the figure stays
			// closed through the new point.
			Segment segment=Last;
			bool segmentClosed=segment.Closed;
			
			if(segmentClosed) {
				segment.Closed=false;
				Last=segment;
			}
			return Add(new Segment(point, segmentClosed));
		}
		
		void IAnchorPointCollection.Insert(int index, Vector point) {
			Check.Argument(index<=Count,"index");
			
			if(Count==0 || index==Count) {
				((IAnchorPointCollection)this).Add(point);
				return;
			}
			
			Segment oldSegment=this[index];
			bool isFirstIndex;
			
			// When inserting inside a figure, the new point takes over the closed flag of the
			// segment before it. At a figure's first index, the new point becomes the new Start
			// point.
			if(index>0) {
				int segmentIndex =index-1;
				Figure figure = GetFigure(segmentIndex);

				if(figure.HasSegmentAfter(segmentIndex)) {
					oldSegment=this[figure.SegmentIndexAfter(segmentIndex)];
				}
				isFirstIndex = index==figure.FirstIndex;
				
				if(isFirstIndex) {
					Insert(figure.FirstIndex, new Segment(point));
				} else {
					Segment currentSegment=this[segmentIndex];
					
					Insert(index, new Segment(point, currentSegment.Closed));
					
					if(currentSegment.Closed) {
						currentSegment.Closed=false;
						this[segmentIndex]=currentSegment;
					}
				}
			} else {
				isFirstIndex=true;
				Insert(index,new Segment(point));
			}
			
			
			// fix convert of start or curve point into line or curve point
			if(oldSegment.Type==SegmentType.Start && isFirstIndex) {
				oldSegment.Type=SegmentType.Line;
				this[index+1]=oldSegment;
			}
			else if(oldSegment.Type==SegmentType.Bezier) {
				// shift first control by the distance between new and previous end points.
				Segment prevSegment=this[index-1];
				// The curve that now follows the new point keeps its first handle at the same
				// offset from its new start point.
				Vector curvature=(point-prevSegment.Point);
				oldSegment.Control1+=curvature;
				this[index+1]=oldSegment;
			}
		}
		
		void IAnchorPointCollection.RemoveAt(int index) {
			Check.Argument(index<Count,"index");
			Segment oldSegment=this[index];
			Figure figure=GetFigure(index);
			
			// This is the segment count of the figure minus one, measured before the removal.
			int oldCount=figure.LastIndex-figure.FirstIndex;
			
			bool boundEndPoint=figure.BoundEndPoint;
			
			// useFirst is the segment that takes over after the removal, and useLast is the one
			// that would inherit the closing flag. Both are computed before RemoveAt shifts the
			// indices.
			int useFirst=-1;
			int useLast=-1;
			
			if(figure.HasSegmentAfter(index)) {
				// if it is the last index, use the first...
				if(figure.LastIndex==index) {
					useFirst=figure.FirstIndex;
				} else {
					useFirst=index;
				}
				
			}
			
			if(figure.HasSegmentBefore(index)) {
				// if it is the first, use before last since we will delete
				// first index and thus closing will be lost
				if(index==figure.FirstIndex) {
					useLast=figure.LastIndex-1;
				} else {
					useLast=index-1;
				}
			}

			RemoveAt(index);
			
			if(useFirst==-1) {
				return;
			}
			
			Segment nextSegment=this[useFirst];
			
			// Removing a Start point promotes the next segment to Start. In a figure with a tied
			// end point, the last point is then moved onto that new start.
			if(oldSegment.Type==SegmentType.Start && index<figure.LastIndex) {
				SegmentType oldType=nextSegment.Type;
				nextSegment.Type=SegmentType.Start;
				this[useFirst]=nextSegment;
				// spline handling:
				if(boundEndPoint && oldCount>2) {
					Figure nextFigure=GetFigure(useFirst);
					Segment nextLast=this[nextFigure.LastIndex];
					if(nextLast.Type==SegmentType.Bezier) {
						
						if(oldType==SegmentType.Bezier) {
							nextLast.Control2=nextSegment.Control2;
						} else {
							Vector diff = nextSegment.Point-nextLast.Point;
							nextLast.Control2+=diff;
						}
					}
					nextLast.Point=nextSegment.Point;

					this[nextFigure.LastIndex] = nextLast;
				}
			} else if (oldSegment.Closed && index==figure.LastIndex && oldCount>2) {
				
				Segment useLastSegment = this[useLast];
				useLastSegment.Closed = true;
				this[useLast] = useLastSegment;
				
				if(boundEndPoint) {
					
					Figure lastFigure=GetFigure(useLast);
					Segment lastFirst=this[lastFigure.FirstIndex];
					lastFirst.Point=this[lastFigure.LastIndex].Point;
					this[lastFigure.FirstIndex]=lastFirst;
					
					if(lastFigure.SegmentCount>1) {
						Segment lastSecond=this[lastFigure.FirstIndex+1];
						if(lastSecond.Type==SegmentType.Bezier) {
						
							if(oldSegment.Type==SegmentType.Bezier) {
								lastSecond.Control1=oldSegment.Control1;
							} else {
								Vector diff=lastFirst.Point-oldSegment.Point;
								lastSecond.Control1+=diff;
							}
							
							this[lastFigure.FirstIndex+1]=lastSecond;
						}
						
					}
				}
			}
			
			// If the figure that is left has only one segment, the Start point that follows is
			// demoted to a line, so no lone Start point remains.
			if(oldCount==1 && Count>1 && nextSegment.Type==SegmentType.Start) {
				if(useFirst==Count-1) {
					nextSegment.Type=SegmentType.Line;
					this[useFirst]=nextSegment;
				} else {
					Segment nextNextSegment=this[useFirst+1];
					if(nextNextSegment.Type==SegmentType.Start) {
						nextNextSegment.Type=SegmentType.Line;
						this[useFirst+1]=nextNextSegment;
					}
				}
			}
			
			// The next curve's first handle either inherits the removed curve's handle or shifts
			// with the gap left by the removed point.
			if(nextSegment.Type==SegmentType.Bezier && useLast!=-1) {
				Segment prevSegment=this[useLast];
				
				if(oldSegment.Type==SegmentType.Bezier) {
					nextSegment.Control1=oldSegment.Control1;
				} else {
					Vector diff=prevSegment.Point-oldSegment.Point;
					nextSegment.Control1+=diff;
				}
				this[useFirst]=nextSegment;
			}
		}
		
		void IAnchorPointCollection.Apply(VectorOperation operation) {
			Check.ArgumentNotNull(operation,"operation");
			try {
				for(int i=0;i<Count;i++) {
					// Writes happen one segment at a time, and a tied end point can move again
					// when its partner is updated.
					ApplyToPoint(i,operation.Invoke(this[i].Point));
				}
			}
			finally {
				// Only the bounds are revalidated, because moving points does not change the
				// count.
				MarkIndexDirty(false);
			}
		}
		
		#region AnchorPointCollection related methods

		private void SetValue(int index, Vector value) {
			if(ApplyToPoint(index, value)) {
				points.Validate(ChangeKind.Bounds|ChangeKind.CursorPath);
				indexandconvertornottocompute=false;
			}
		}

		private bool ApplyToPoint(int index, Vector val) {
			/*
			 * determine diff-vector of old and new position
			 * determine the segments adjacent to the current segment (pay attention to closed and start points)
			 * set new point
			 * set new adjacent points plus the diff-vector
			 */
			Vector diff;
			Segment current=this[index];
			
			diff=val-current.Point;
			
			if(diff.IsEmpty) {
				return false;
			}
			Figure figure=GetFigure(index);
			Segment stored;
			
			bool successfull;
			// In a figure whose first and last points are tied, moving one of them moves the other
			// by the same offset.
			if(figure.BoundEndPoint) {
				if(figure.LastIndex == index) {
					stored=this[figure.FirstIndex];
					stored.Point+=diff;
					 
					TrySetSegment(figure.FirstIndex,stored, out successfull);
				} else if(figure.FirstIndex == index) {
					stored=this[figure.LastIndex];
					stored.Point+=diff;
					TrySetSegment(figure.LastIndex,stored, out successfull);
				}
			}
			
			current.Point+=diff;
			
			TrySetSegment(index,current, out successfull);
			
			// Neighbouring handles move with the anchor, so the curve shape around it is kept.
			if (figure.HasControlPointBefore(index)) {
				figure.SetControlPointBefore(index,figure.GetControlPointBefore(index)+diff);
			}
			if(figure.HasControlPointAfter(index)) {
				figure.SetControlPointAfter(index,figure.GetControlPointAfter(index)+diff);
			}
			return true;
		}
		#endregion
		
		/// <summary>
		/// Returns an enumerator that can iterate through the <see cref="SegmentCollection"/>.
		/// </summary>
		/// <returns>An <see cref="Enumerator"/> object that can be used to iterate through this collection.</returns>
		public Enumerator GetEnumerator() {
			return new Enumerator(this);
		}
		
		// **************************
		// ICollection implementation
		// **************************
		
		/// <summary>
		/// Returns false nothing within this class is MT-safe.
		/// </summary>
		/// <value>False</value>
		public bool IsSynchronized {
			get {
				return false;
			}
		}
		
		void ICollection.CopyTo(Array destination, int index) {
			Segment[] array=new Segment[Count];
			// Goes through a typed array so that each segment is built through the indexer.
			CopyTo(array,0);
			Array.Copy(array,0,destination,index,Count);
		}
		
		
		public void CopyTo(Segment[] destination, int index) {
			Check.ArgumentNotNull(destination, "destination");
			for(int i=0;i<Count;i++) {
				destination[index+i]=this[i];
			}
		}
		
		/// <summary>
		/// Returns <b>this</b>.
		/// </summary>
		public object SyncRoot {
			get {
				return this;
			}
		}
		
		// **************************
		// IEnumerable implementation
		// **************************

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
		
		// **************************
		// Custom Enumerator
		// **************************
		
		/// <summary>
		/// The enumerator for <see cref="SegmentCollection"/>.
		/// </summary>
		public struct Enumerator: IEnumerator
       {
       		private int index;
       		private SegmentCollection owner;
       		
       		internal Enumerator(SegmentCollection elements) {
       			owner=elements;
       			index=-1;
       		}

            /// <summary>
            /// Returns false if the enumerator has reached the end of the owner collection, true otherwise.
            /// </summary>
            /// <returns>Whether the enumerators end has been reached.</returns>
			public bool MoveNext() {
     			if (owner==null) {
     				return false;
				}
				
				// Count is read on every step, so changes made during enumeration take effect at
				// once and are not detected.
				if (index<owner.Count-1) {
					++index;
          			return true;
     			}
     			return false;
     		}
                
			/// <summary>
			/// Resets the enumerator to its beginning.
			/// </summary>
            public void Reset() {
				index=-1;
            }
             
			/// <summary>
			/// Returns the current element as object.
			/// </summary>
			object IEnumerator.Current {
				get {
					return Current;
				}
			}
			
			/// <summary>
			/// Returns the current <see cref="Segment"/> in the SegmentCollection the enumerator is on.
			/// </summary>
			public Segment Current {
				get {
					// Throws when called before MoveNext, because index is still -1.
					return owner[index];
				}
			}
       }
	}
}
