/*
 * A plain ContentControl whose only behaviour is pointing DefaultStyleKey at its own type, so a
 * style keyed to AnnotationContainer applies.
 */
namespace CalroVio.Controls
{
	using System.Windows;
	using System.Windows.Controls;

	public class AnnotationContainer : ContentControl
	{
		#region Constructors (1)

		public AnnotationContainer()
		{
			DefaultStyleKey = typeof(AnnotationContainer);
		}

		#endregion Constructors
	}
}
