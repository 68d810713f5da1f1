using UnityEngine;

/// <summary>
/// Shared hero animator wrapper; subclasses set the animator in their constructor. Parameter
/// hashes are computed once and must match the hero Animator controllers' parameter names.
/// </summary>
public abstract class AnimatorBase {
    protected static int StateIsSpecialPowerActive = Animator.StringToHash(nameof(IsSpecialPowerActive));
    protected static int StateIsFalling = Animator.StringToHash(nameof(IsFalling));
    private static int StateIsDead = Animator.StringToHash(nameof(IsDead));
    private static int StateIsWalking = Animator.StringToHash(nameof(IsWalking));
    private static int StateJump = Animator.StringToHash("Jump");
    private static int StateAttack = Animator.StringToHash("Attack");
    private static int StateCancelAttack = Animator.StringToHash("CancelAttack");
    private static int StateThrow = Animator.StringToHash("Throw");
    private static int StateCancelThrow = Animator.StringToHash("CancelThrow");
    private static int StateGetDamage = Animator.StringToHash("GetDamage");
    private static int StateIdle = Animator.StringToHash("Idle");
    private static int StateSalute = Animator.StringToHash("Salute");

    protected Animator animator;

    public virtual bool IsSpecialPowerActive {
        get => animator.GetBool(StateIsSpecialPowerActive);
        set => animator.SetBool(StateIsSpecialPowerActive, value);
    }

    /// <summary>
    /// Heroes without a falling state (the Knight) only keep the flag here; the others override it
    /// to drive their animator.
    /// </summary>
    public virtual bool IsFalling { get; set; }

    public bool IsDead {
        get => animator.GetBool(StateIsDead);
        set => animator.SetBool(StateIsDead, value);
    }

    public bool IsWalking {
        set => animator.SetBool(StateIsWalking, value);
    }

    public void Jump() => animator.SetTrigger(StateJump);

    public void Attack() => animator.SetTrigger(StateAttack);

    public void CancelAttack() => animator.SetTrigger(StateCancelAttack);

    public void Throw() => animator.SetTrigger(StateThrow);

    public void CancelThrow() => animator.SetTrigger(StateCancelThrow);

    public void GetDamage() => animator.SetTrigger(StateGetDamage);

    public void Idle() => animator.SetTrigger(StateIdle);

    public void Salute() => animator.SetTrigger(StateSalute);
}
