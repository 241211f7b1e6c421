/*
 * Entry point: runs the message loop until the main contact form closes.
 */
using System;

namespace CEDB
{
	static class Program
	{
		[MTAThread]
		static void Main()
		{
			System.Windows.Forms.Application.Run(new FormMain());
		}
	}
}
