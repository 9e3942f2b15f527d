namespace Belvefen.Drawing
{
   using System;

   /// <summary>Provides data for MouseDoWork, MouseDown, MouseMove, and MouseUp events.</summary>
   public class InputEventArgs : EventArgs
   {
      /// <summary>Private variable is set to true if was specified to the hit, false if otherwise.</summary>
      private bool handled;

      /// <summary>Private variable that contains arguments in the hit</summary>
      private ElementCollection elements;

      /// <summary>Initializes a new instance of the InputEventArgs class.</summary>
      public InputEventArgs()
      {
         elements = new ElementCollection();
      }

      /// <summary>Constructor for InputEventArgs class.</summary>
      /// <param name="args">The element requireds for the hit.</param>
      internal InputEventArgs(InputEventArgs args)
      {
         // The affected elements are copied, so handlers can change this instance without altering
         // the source event.
         elements = new ElementCollection(args.AffectedElements.Count);
         args.AffectedElements.CopyStateTo(elements);
      }

      /// <summary>Clears the affected elements and sets the handled value as false.</summary>
      internal void ResetState()
      {
         elements.Clear();
         // Handled is reset with the element list, so a reused instance never carries a previous
         // result forward.
         handled = false;
      }

      /// <summary>Sets the handled value as false and transfer all elements from the list created.</summary>
      /// <param name="items">Holds elements from a list.</param>
      internal void CopyAffectedElements(ElementCollection items)
      {
         elements.Clear();
         items.CopyStateTo(this.elements);
         handled = false;
      }

      /// <summary>Gets or sets a value indicating whether the event was handled.</summary>
      /// <value>True if handled, false otherwise.</value>
      public bool Handled
      {
         get { return handled; }
         set { handled = value; }
      }

      /// <summary>The arguments resulted of the hit.</summary>
      /// <value>The ElementCollection used when initializes the hit.</value>
      public ElementCollection AffectedElements
      {
         get { return elements; }
      }
   }

   /// <summary>Represents keyboard and mouse state.</summary>
   public sealed class KeyState
   {
      /// <summary>Use for constant value when neither button is selected.</summary>
      public const int None = 0;

      /// <summary>Use for constant value when left mouse button is selected.</summary>
      public const int LeftMouse = 1;

      /// <summary>Use for constant value when the right mouse button is selected.</summary>
      public const int RightMouse = 2;

      /// <summary>Use for constant value when the shift key is selected.</summary>
      public const int Shift = 4;

      /// <summary>Use for constant value when the CTRL key is selected.</summary>
      public const int Control = 8;

      /// <summary>Use for constant value when the middle mouse button is selected.</summary>
      public const int MiddleMouse = 16;

      /// <summary>Use for constant value when the ALT key is selected.</summary>
      public const int Alt = 32;

      #region Constructors
      /// <summary>Private constructor.</summary>
      private KeyState()
      {
      }
      #endregion
   }
}
