namespace CustomControls.Events
{
	using System;

	/// <summary>
	/// The index a ViewStack showed and the one it shows now.
	/// </summary>
	public class ViewStackChangedEventArgs : EventArgs
	{
		#region Constructors (1)

		public ViewStackChangedEventArgs(Int32 oldIndex, Int32 newIndex)
		{
			OldIndex = oldIndex;
			NewIndex = newIndex;
		}

		#endregion Constructors

		#region Properties (2)

		public Int32 OldIndex { get; private set; }

		public Int32 NewIndex { get; private set; }

		#endregion Properties
	}
}
