/*
 * Each modifier is its own bit, clear of CodeFormat's 0x0010, so both can be OR-ed.
 */
namespace UsbUirt {
	
	
	public enum LearnCodeModifier {
		
		None = 0x0000,
		
		ForceRaw = 0x0100,
		
		ForceStruct = 0x0200,
		
		ForceFrequency = 0x0400,
		
		FrequencyDetect = 0x0800,
	}
}
