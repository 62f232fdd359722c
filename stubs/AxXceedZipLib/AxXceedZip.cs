// Remplaçant (stand-in) du contrôle ActiveX Xceed Zip : il n'y a pas de COM hors de Windows.
// Simple contrôle sans effet, avec ce que le concepteur du formulaire lui demande.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxXceedZipLib
{
	public class AxXceedZip : Control, ISupportInitialize
	{
		public ContainerControl ContainingControl { get; set; }
		public AxHost.State OcxState { get; set; }

		public void BeginInit() { }
		public void EndInit() { }
	}
}
