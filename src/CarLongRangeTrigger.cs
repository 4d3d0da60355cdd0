// The long range box reports its threats as any other side box does (its ColliderRegion is LongRange).
public class CarLongRangeTrigger : CarBoxTrigger
{
}
