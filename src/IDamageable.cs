/// <summary>
/// Contract for anything that takes a float amount of damage.
/// </summary>
public interface IDamageable {
    void applyDamage(float _amount);
}
