/*
 * Handler signature for direction changes, taking the sender and a DirEventArgs.
 */
namespace dravoLia.Lite.Controls
{
		public delegate void DirChangedDelegate(object sender, DirEventArgs eventArgs);
}
