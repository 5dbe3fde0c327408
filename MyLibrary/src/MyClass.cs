/*
 * Opens a key server session when constructed, logging rather than rethrowing any failure, and
 * closes it when finalized.
 */
using System;

namespace MyLibrary
{
	public class MyClass
	{
		private Ekc.KeyCheck Kc;
		public MyClass()
		{
			try
			{
				this.Kc = new Ekc.KeyCheck();
				this.Kc.KeyID = System.UInt32.Parse("4DF92861", System.Globalization.NumberStyles.HexNumber);
				this.Kc.ProgramID = 0;
				this.Kc.ModuleID = 0;
				this.Kc.KeyLocation = 0;
				// A false return becomes an exception carrying ErrStr, so it is logged below.
				if(!this.Kc.OpenKeySrv(0))
					throw new Exception(this.Kc.ErrStr);
				if(!this.Kc.UpdateLimitKey(1u))
					throw new Exception(this.Kc.ErrStr);
			}
			catch(Exception ex)
			{
				TrackOffSupport.Helper.WriteLogEntries(ex, "KeyCheck");
			}
		}
		
		~MyClass()
		{
			Kc.CloseKeySrv(0);
		}
	}
}
