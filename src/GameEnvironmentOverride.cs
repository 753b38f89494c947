/// <summary>
/// Environment settings a world may override when entered; none are overridden in this build.
/// </summary>
public class GameEnvironmentOverride
{
}
