/*
 * Plays an audio file on click. Each click stops the player and, if MediaPath is not empty, opens
 * the path as a relative Uri and plays it.
 */
namespace CalroVio.Controls
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	public class AudioButton : Button
	{
		#region Fields (2)

		public static readonly DependencyProperty MediaPathProperty = DependencyProperty.Register("MediaPath", typeof(String), typeof(AudioButton), new PropertyMetadata(string.Empty));
		/// <summary>
		/// Static, so every AudioButton shares one player, created on the first click. Any click
		/// therefore stops whatever another button was playing.
		/// </summary>
		protected static MediaPlayer player;

		#endregion Fields

		#region Constructors (1)

		public AudioButton()
		{
			DefaultStyleKey = typeof(AudioButton);
			Click += new RoutedEventHandler(AudioButton_Click);
		}

		#endregion Constructors

		#region Properties (1)

		public String MediaPath
		{
			get { return (String)GetValue(MediaPathProperty); }
			set { SetValue(MediaPathProperty, value); }
		}

		#endregion Properties

		#region Methods (1)

		// Private Methods (1) 

		private void AudioButton_Click(object sender, RoutedEventArgs e)
		{
			if (player == null)
			{
				player = new MediaPlayer();
			}

			player.Stop();

			if (!string.IsNullOrEmpty(MediaPath))
			{
				// With UriKind.Relative the Uri constructor rejects a path that is an absolute
				// URI.
				player.Open(new Uri(MediaPath, UriKind.Relative));
				player.Play();
			}
		}
        
        #endregion Methods
	}
}
