/*
 * Flags for the axes a control may move along; Both equals Horizontal | Vertical.
 */
using System;

namespace CnControls {
	[Flags]
	public enum ControlMovementDirection {
		Horizontal = 0x1,
		Vertical = 0x2,
		Both = 0x3
	}
}
