/*
 * Wizard button flags; each member is one bit, so values combine with bitwise OR.
 */
using System;

namespace SyriRen.Controls
{
    [Flags]
	public enum WizardButtons
	{
		Back      = 0x01,
		Next      = 0x02,
		Finish    = 0x04,
        DisabledFinish = 0x08
	}
}
