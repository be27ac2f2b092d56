/*
 * Names two IR code formats, Uuirt as 0x0000 and Pronto as bit 0x0010.
 */
namespace UsbUirt {
	
	
	public enum CodeFormat {
		
		Uuirt = 0x0000,
		
		Pronto = 0x0010,
	}
}
