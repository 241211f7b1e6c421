namespace Microsoft.WindowsCE.Forms
{
	/// <summary>
	/// Stand-in for the device's soft input panel (the on-screen keyboard), which a desktop does
	/// not have: it only keeps whether the panel is up.
	/// </summary>
	public class InputPanel
	{
		private bool m_fEnabled = false;

		public bool Enabled
		{
			get
			{
				return m_fEnabled;
			}
			set
			{
				m_fEnabled = value;
			}
		}
	}
}
