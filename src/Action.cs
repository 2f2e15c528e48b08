/*
 * Contract a character implements so the same controls can drive it: movement and jumping act on a
 * passed Rigidbody2D, plus attack, special, facing and disabling.
 */
using UnityEngine;

interface Action
{
    public void Move(float moveSpeed, Rigidbody2D rb);
    public void ForceMove(float moveSpeed, Rigidbody2D rb);
    public void Jump(float jumpForce, Rigidbody2D rb);
    public void Attack();
    public void Special(Rigidbody2D rb);
    public void Flip();
    public bool GetFacingRight();
    public void SetFacingRight(bool facingRight);
    public void DisableObject();
    public CharacterStats GetCharacterStats();
}
