/// <summary>
/// Lava slime: behaves as a Slime, but its own class name is what the quests and health bar match.
/// </summary>
public class SlimeBoue : Slime
{
}
