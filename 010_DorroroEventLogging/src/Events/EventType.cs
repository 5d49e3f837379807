/*
 * Kinds of logged event, stored in EventBase.Type; ConfigEvent chooses among the three Config
 * values.
 */
namespace Dorroro.EventLogging.Events
{
	public enum EventType
	{
		ValueChangedEvent,

		AREvent,

		DiagEvent,

		BitChangedEvent,

		IoCheckEvent,

		ConfigSucceed,

		ConfigFailed,

		ConfigNotChanged
	}
}
