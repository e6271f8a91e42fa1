/*
 * Builds variant balls and restyles a few arenas for the match manager. DodawanePilkiHeadGoal
 * clones the first ball prefab for indices 42 to 84, reads that prefab's own mass, drag, bounce
 * and friction, and changes them per index with offsets, multipliers or fixed values; any other
 * valid index just clones the matching prefab. The arena methods take a stadium index of 8, 9 or
 * 10, rescale the stadium container and call lighting helpers that rewrite ambient light, the
 * camera background and every active scene light. Everything reads shared fields such as
 * ballPrefabs, currentStadiumObject, the goal objects and players, and returns early when they are
 * null. The lighting helpers multiply current light intensities, so each call compounds on the one
 * before.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Returns a new ball at position with identity rotation, or null. Indices 42 to 84 always take
    /// the procedural branch and never reach the direct prefab lookup, even when ballPrefabs has
    /// that many slots. Any other index is used as a plain slot in ballPrefabs. The caller owns the
    /// returned object.
    /// </summary>
    public GameObject DodawanePilkiHeadGoal(int index, Vector3 position)
    {
        if (index >= 42 && index <= 84)
        {
            // The procedural branch uses slot 0 as its template, so without it there is nothing to
            // clone and the method returns null instead of falling through to the slot lookup.
            if (ballPrefabs == null || ballPrefabs.Length == 0 || ballPrefabs[0] == null)
                return null;

            GameObject generatedBall = (GameObject)UnityEngine.Object.Instantiate(ballPrefabs[0], position, Quaternion.identity);
            // The index is kept in the name, so index 53 gives "ProceduralBall_53".
            generatedBall.name = "ProceduralBall_" + index;

            // Any of these components may be missing. Each later use is guarded, so a prefab
            // without a Rigidbody still gets its new material and colour.
            Rigidbody rb = generatedBall.GetComponent<Rigidbody>();
            Collider col = generatedBall.GetComponent<Collider>();
            Renderer rend = generatedBall.GetComponent<Renderer>();

            // Fallback for ball meshes stored in children
            if (rend == null) rend = generatedBall.GetComponentInChildren<Renderer>();

            // These defaults apply when there is no Rigidbody. The modifiers then work on them:
            // for case 44 the mass becomes 1 * 0.45 = 0.45 and the drag 0.1 + 0.22 = 0.32, but the
            // values are never written anywhere.
            float baseMass = rb != null ? rb.mass : 1f;
            float baseDrag = rb != null ? rb.drag : 0.1f;
            float baseAngDrag = rb != null ? rb.angularDrag : 0.1f;

            // These are used when the collider has no physics material. Otherwise the prefab's
            // bounciness and dynamic friction become the base that the cases offset or scale.
            float baseBounce = 0.5f;
            float baseFric = 0.1f;
            if (col != null && col.material != null)
            {
                baseBounce = col.material.bounciness;
                baseFric = col.material.dynamicFriction;
            }

            // Each call creates a new physics material and a new visual material, so tuning one
            // ball never changes the prefab or another ball.
            PhysicMaterial safePhysics = new PhysicMaterial("SafeBouncyMaterial");
            // Uses Unlit/Color when it can be found and falls back to Diffuse. With the unlit
            // shader, the colour set below shows the same whatever the scene lighting.
            Material safeVisualMat = new Material(Shader.Find("Unlit/Color") ?? Shader.Find("Diffuse"));

            // Static friction starts equal to the prefab's dynamic friction. Cases that set
            // friction overwrite both values, and the others keep this copy.
            safePhysics.dynamicFriction = baseFric;
            safePhysics.staticFriction = baseFric;
            // Average is the combine mode unless a case replaces it. Most cases switch to Maximum,
            // where a contact uses the larger bounciness of the two surfaces.
            safePhysics.bounceCombine = PhysicMaterialCombine.Average;

            // Working values start at the base, so any value a case leaves alone keeps the
            // prefab's value. For example, case 42 keeps the original drag and angular drag.
            float w_mass = baseMass;
            float w_drag = baseDrag;
            float w_bounce = baseBounce;
            float w_angDrag = baseAngDrag;

            // Cases use three forms: offsets from the base, multipliers of the base, and fixed
            // values. Bounciness is only clamped to 0..1 after the switch, so the offsets here may
            // go past that range. An index between 42 and 84 always matches one case.
            switch (index)
            {
                // With a base bounce of 0.5, this gives 0.62 and a mass 0.1 above the prefab's.
                case 42:
                    w_mass = baseMass + 0.1f;
                    w_bounce = baseBounce + 0.12f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safeVisualMat.color = Color.magenta;
                    break;
                    
                case 43:
                    w_mass = baseMass - 0.05f;
                    w_drag = baseDrag + 0.08f;
                    w_bounce = baseBounce - 0.15f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safeVisualMat.color = new Color(0.1f, 0.5f, 0.9f, 0.6f);
                    break;
                    
                // Multipliers scale with the prefab. With mass 1, drag 0.1 and bounce 0.5, this
                // gives mass 0.45, drag 0.32 and bounce 0.72.
                case 44:
                    w_mass = baseMass * 0.45f;
                    w_drag = baseDrag + 0.22f;
                    w_bounce = baseBounce + 0.22f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safeVisualMat.color = new Color(1.0f, 0.85f, 0.0f);
                    break;
                    
                case 45:
                    w_mass = baseMass * 0.75f;
                    w_drag = baseDrag + 0.20f;
                    w_bounce = baseBounce + 0.18f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safeVisualMat.color = new Color(0.7f, 0.95f, 0.1f);
                    break;
                    
                // The fixed friction of 0.1 replaces the friction copied from the prefab, whatever
                // its value was.
                case 46:
                    w_mass = baseMass * 1.20f;
                    w_drag = baseDrag + 0.06f;
                    w_bounce = baseBounce + 0.05f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.1f;
                    safePhysics.staticFriction = 0.1f;
                    safeVisualMat.color = new Color(0.45f, 0.05f, 0.05f);
                    break;
                    
                case 47:
                    w_mass = baseMass * 0.9f;
                    w_drag = baseDrag + 0.04f;
                    w_bounce = baseBounce + 0.18f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.1f;
                    safePhysics.staticFriction = 0.1f;
                    safeVisualMat.color = new Color(1.9f, 0.9f, 3.9f);
                    break;
                    
                case 48:
                    w_mass = baseMass * 1.25f;
                    w_drag = baseDrag + 0.08f;
                    w_bounce = baseBounce + 0.14f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safeVisualMat.color = new Color(0.8f, 2.3f, 0.05f);
                    break;
                    
                case 49:
                    w_mass = baseMass * 0.9f;
                    w_drag = baseDrag + 0.24f;
                    w_bounce = baseBounce + 0.06f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safeVisualMat.color = new Color(0.9f, 0.9f, 0.9f);
                    break;
                    
                // Very low friction together with half the angular drag lets this ball keep
                // spinning. With a base angular drag of 0.1, the result is 0.05.
                case 50:
                    w_mass = baseMass * 0.85f;
                    w_drag = baseDrag + 0.05f;
                    w_bounce = baseBounce - 0.08f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.02f;
                    safePhysics.staticFriction = 0.02f;
                    w_angDrag = baseAngDrag * 0.5f;
                    safeVisualMat.color = new Color(0.55f, 0.85f, 1.0f);
                    break;
                    
                case 51:
                    w_mass = baseMass * 1.05f;
                    w_drag = baseDrag + 0.10f;
                    w_bounce = baseBounce + 0.16f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safeVisualMat.color = new Color(1.0f, 0.35f, 0.05f);
                    break;
                    
                // Subtracting 0.32 from a base bounce of 0.5 leaves 0.18. A base below 0.32 goes
                // negative here and is clamped to 0 later.
                case 52:
                    w_mass = baseMass * 1.5f;
                    w_drag = Mathf.Max(0f, baseDrag - 0.24f);
                    w_bounce = baseBounce - 0.32f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safeVisualMat.color = new Color(0.08f, 0.08f, 0.08f);
                    break;
                    
                // Mathf.Min caps the bounce at 1 before the final clamp. A base of 0.7 gives
                // min(1, 1.15) = 1.
                case 53:
                    w_mass = baseMass * 0.55f;
                    w_drag = baseDrag + 0.12f;
                    w_bounce = Mathf.Min(1.0f, baseBounce + 0.45f);
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    w_angDrag = baseAngDrag * 0.4f;
                    safeVisualMat.color = new Color(1.0f, 0.15f, 0.45f);
                    break;
                    
                case 54:
                    w_mass = baseMass * 1.20f;
                    w_drag = baseDrag + 0.18f;
                    w_bounce = baseBounce - 0.28f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.45f;
                    safePhysics.staticFriction = 0.50f;
                    safeVisualMat.color = new Color(0.15f, 0.2f, 0.15f);
                    break;
                    
                // This case keeps Average mode. Against a wall with bounciness 0.2, a ball at 0.6
                // bounces with (0.6 + 0.2) / 2 = 0.4 instead of 0.6.
                case 55:
                    w_mass = baseMass * 0.28f;
                    w_drag = baseDrag + 0.55f;
                    w_bounce = baseBounce + 0.10f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Average;
                    w_angDrag = baseAngDrag + 0.35f;
                    safeVisualMat.color = new Color(1.0f, 0.45f, 0.75f);
                    break;
                    
                // Mathf.Max keeps the drag at 0.01 or more. A base of 0.03 gives max(0.01, -0.02)
                // = 0.01. The angular drag is a fixed 0.02 whatever the prefab has.
                case 56:
                    w_mass = baseMass * 0.45645f;
                    w_drag = Mathf.Max(0.01f, baseDrag - 0.05f);
                    w_bounce = baseBounce + 0.02f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.01f;
                    safePhysics.staticFriction = 0.01f;
                    w_angDrag = 0.02f;
                    safeVisualMat.color = new Color(0.7f, 0.75f, 0.8f);
                    break;
                    
                case 57:
                    w_mass = baseMass * 0.95f;
                    w_drag = baseDrag + 0.07f;
                    w_bounce = Mathf.Min(1.0f, baseBounce + 0.35f);
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.25f;
                    safePhysics.staticFriction = 0.25f;
                    safeVisualMat.color = new Color(0.05f, 0.05f, 0.05f);
                    break;
                    
                case 58:
                    w_mass = baseMass * 0.5f;
                    w_drag = baseDrag + 0.4f;
                    w_bounce = baseBounce + 0.08f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Average;
                    safeVisualMat.color = new Color(0.1f, 0.85f, 0.95f);
                    break;
                    
                case 59:
                    w_mass = baseMass * 0.88f;
                    w_drag = baseDrag + 0.05f;
                    w_bounce = baseBounce + 0.20f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safeVisualMat.color = new Color(0.2f, 1.8f, 1.4f);
                    break;
                    
                // High friction with static friction above dynamic makes the ball grip before it
                // slides, and the added angular drag slows its spin.
                case 60:
                    w_mass = baseMass * 1.342f;
                    w_drag = baseDrag + 0.15f;
                    w_bounce = baseBounce - 0.35f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.7f;
                    safePhysics.staticFriction = 0.75f;
                    w_angDrag = baseAngDrag + 0.2f;
                    safeVisualMat.color = new Color(0.75f, 0.28f, 0.12f);
                    break;
                    
                case 61:
                    w_mass = baseMass * 0.22f;
                    w_drag = baseDrag + 0.16f;
                    w_bounce = Mathf.Min(1.0f, baseBounce + 0.3f);
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    w_angDrag = baseAngDrag * 0.3f;
                    safeVisualMat.color = new Color(0.95f, 0.95f, 0.2f);
                    break;
                    
                case 62:
                    w_mass = baseMass * 1.1f;
                    w_drag = baseDrag + 0.09f;
                    w_bounce = baseBounce + 0.12f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.08f;
                    safePhysics.staticFriction = 0.08f;
                    safeVisualMat.color = new Color(0.55f, 0.10f, 1.20f);
                    break;
                    
                // The drag floor here is 0.02, so a base of 0.01 gives max(0.02, -0.01) = 0.02.
                // The angular drag is fixed at 0.01.
                case 63:
                    w_mass = baseMass * 0.7f;
                    w_drag = Mathf.Max(0.02f, baseDrag - 0.02f);
                    w_bounce = baseBounce + 0.22f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    w_angDrag = 0.01f;
                    safeVisualMat.color = new Color(1.0f, 0.55f, 0.10f);
                    break;
                    
                case 64:
                    w_mass = baseMass * 1.5f;
                    w_drag = baseDrag + 0.05f;
                    w_bounce = baseBounce - 0.2f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.35f;
                    safePhysics.staticFriction = 0.4f;
                    safeVisualMat.color = new Color(0.25f, 0.28f, 0.32f);
                    break;
                    
                // From here on, most cases set bounciness as a fixed value and ignore the
                // prefab's. The angular drag floor of 0.01 applies after scaling: a base of 0.1
                // gives max(0.01, 0.035) = 0.035.
                case 65:
                    w_mass = baseMass * 0.65f;
                    w_drag = baseDrag + 0.02f;
                    w_bounce = 1.0f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.02f;
                    safePhysics.staticFriction = 0.02f;
                    w_angDrag = Mathf.Max(0.01f, baseAngDrag * 0.35f);
                    safeVisualMat.color = new Color(0.12f, 0.78f, 0.92f, 1.0f);
                    break;
                    
                // A bounciness of 0 with Maximum mode still bounces off a surface with higher
                // bounciness, because the larger of the two values is used.
                case 66:
                    w_mass = baseMass * 1.8f;
                    w_drag = baseDrag + 0.55f;
                    w_bounce = 0.0f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.85f;
                    safePhysics.staticFriction = 0.85f;
                    w_angDrag = baseAngDrag + 0.45f;
                    safeVisualMat.color = new Color(0.95f, 0.28f, 0.24f, 1.0f);
                    break;
                    
                case 67:
                    w_mass = baseMass * 0.25f;
                    w_drag = baseDrag + 0.01f;
                    w_bounce = 1.0f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.01f;
                    safePhysics.staticFriction = 0.01f;
                    w_angDrag = Mathf.Max(0.01f, baseAngDrag * 0.25f);
                    safeVisualMat.color = new Color(0.72f, 0.98f, 0.12f, 1.0f);
                    break;
                    
                case 68:
                    w_mass = baseMass * 1.5f;
                    w_drag = baseDrag + 0.25f;
                    w_bounce = 0.05f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.9f;
                    safePhysics.staticFriction = 0.9f;
                    w_angDrag = baseAngDrag + 0.25f;
                    safeVisualMat.color = new Color(0.12f, 0.28f, 0.88f, 1.0f);
                    break;
                    
                case 69:
                    w_mass = baseMass * 0.4f;
                    w_drag = baseDrag + 0.01f;
                    w_bounce = 0.95f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.04f;
                    safePhysics.staticFriction = 0.04f;
                    w_angDrag = Mathf.Max(0.01f, baseAngDrag * 0.3f);
                    safeVisualMat.color = new Color(1.0f, 0.38f, 0.12f, 1.0f);
                    break;
                    
                case 70:
                    w_mass = baseMass * 1.9f;
                    w_drag = baseDrag + 0.55f;
                    w_bounce = 0.02f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 1.0f;
                    safePhysics.staticFriction = 1.0f;
                    w_angDrag = baseAngDrag + 0.6f;
                    safeVisualMat.color = new Color(0.62f, 0.66f, 0.7f, 1.0f);
                    break;
                    
                case 71:
                    w_mass = baseMass * 0.3f;
                    w_drag = baseDrag + 0.01f;
                    w_bounce = 1.0f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.01f;
                    safePhysics.staticFriction = 0.01f;
                    w_angDrag = Mathf.Max(0.01f, baseAngDrag * 0.2f);
                    safeVisualMat.color = new Color(1.0f, 0.86f, 0.08f, 1.0f);
                    break;
                    
                case 72:
                    w_mass = baseMass * 1.6f;
                    w_drag = baseDrag + 0.8f;
                    w_bounce = 0.02f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.95f;
                    safePhysics.staticFriction = 0.95f;
                    w_angDrag = baseAngDrag + 0.5f;
                    safeVisualMat.color = new Color(0.22f, 0.48f, 0.20f, 1.0f);
                    break;
                    
                case 73:
                    w_mass = baseMass * 0.85f;
                    w_drag = baseDrag + 0.05f;
                    w_bounce = 0.10f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.08f;
                    safePhysics.staticFriction = 0.08f;
                    // This sets the angular drag to the base, which it already held.
                    w_angDrag = baseAngDrag;
                    safeVisualMat.color = new Color(0.92f, 0.48f, 0.48f, 1.0f);
                    break;
                    
                case 74:
                    w_mass = baseMass * 0.6f;
                    w_drag = baseDrag + 0.01f;
                    w_bounce = 0.9f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.01f;
                    safePhysics.staticFriction = 0.01f;
                    w_angDrag = Mathf.Max(0.01f, baseAngDrag * 0.3f);
                    safeVisualMat.color = new Color(0.46f, 0.86f, 1.0f, 1.0f);
                    break;
                    
                case 75:
                    w_mass = baseMass * 0.45f;
                    w_drag = baseDrag + 0.03f;
                    w_bounce = 1.0f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.03f;
                    safePhysics.staticFriction = 0.03f;
                    w_angDrag = Mathf.Max(0.01f, baseAngDrag * 0.3f);
                    safeVisualMat.color = new Color(0.96f, 0.16f, 0.08f, 1.0f);
                    break;
                    
                case 76:
                    w_mass = baseMass * 1.4f;
                    w_drag = baseDrag + 0.25f;
                    w_bounce = 0.2f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.45f;
                    safePhysics.staticFriction = 0.45f;
                    w_angDrag = baseAngDrag + 0.2f;
                    safeVisualMat.color = new Color(0.36f, 0.18f, 0.72f, 1.0f);
                    break;
                    
                case 77:
                    w_mass = baseMass * 0.35f;
                    w_drag = baseDrag + 0.4f;
                    w_bounce = 0.75f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.1f;
                    safePhysics.staticFriction = 0.1f;
                    w_angDrag = Mathf.Max(0.01f, baseAngDrag * 0.4f);
                    safeVisualMat.color = new Color(0.22f, 0.86f, 0.62f, 1.0f);
                    break;
                    
                case 78:
                    w_mass = baseMass * 1.7f;
                    w_drag = baseDrag + 0.15f;
                    w_bounce = 0.25f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.6f;
                    safePhysics.staticFriction = 0.6f;
                    w_angDrag = baseAngDrag + 0.15f;
                    safeVisualMat.color = new Color(0.08f, 0.42f, 0.82f, 1.0f);
                    break;
                    
                case 79:
                    w_mass = baseMass * 1.5f;
                    w_drag = baseDrag + 0.45f;
                    w_bounce = 0.02f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.98f;
                    safePhysics.staticFriction = 0.98f;
                    w_angDrag = baseAngDrag + 0.65f;
                    safeVisualMat.color = new Color(0.42f, 0.16f, 0.12f, 1.0f);
                    break;
                    
                case 80:
                    w_mass = baseMass * 0.22f;
                    w_drag = baseDrag + 0.02f;
                    w_bounce = 1.0f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.01f;
                    safePhysics.staticFriction = 0.01f;
                    w_angDrag = Mathf.Max(0.01f, baseAngDrag * 0.2f);
                    safeVisualMat.color = new Color(0.98f, 0.22f, 0.68f, 1.0f);
                    break;
                    
                case 81:
                    w_mass = baseMass * 0.7f;
                    w_drag = baseDrag + 0.08f;
                    w_bounce = 0.78f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.01f;
                    safePhysics.staticFriction = 0.01f;
                    w_angDrag = Mathf.Max(0.01f, baseAngDrag * 0.35f);
                    safeVisualMat.color = new Color(0.86f, 0.92f, 1.0f, 1.0f);
                    break;
                    
                case 82:
                    w_mass = baseMass * 1.1f;
                    w_drag = baseDrag + 0.15f;
                    w_bounce = 0.62f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.35f;
                    safePhysics.staticFriction = 0.35f;
                    w_angDrag = baseAngDrag + 0.05f;
                    safeVisualMat.color = new Color(0.04f, 0.62f, 0.34f, 1.0f);
                    break;
                    
                case 83:
                    w_mass = baseMass * 0.42f;
                    w_drag = baseDrag + 0.02f;
                    w_bounce = 0.95f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.02f;
                    safePhysics.staticFriction = 0.02f;
                    w_angDrag = Mathf.Max(0.01f, baseAngDrag * 0.3f);
                    safeVisualMat.color = new Color(1.0f, 0.62f, 0.08f, 1.0f);
                    break;
                    
                case 84:
                    w_mass = baseMass * 1.8f;
                    w_drag = baseDrag + 0.4f;
                    w_bounce = 0.05f;
                    safePhysics.bounceCombine = PhysicMaterialCombine.Maximum;
                    safePhysics.dynamicFriction = 0.88f;
                    safePhysics.staticFriction = 0.88f;
                    w_angDrag = baseAngDrag + 0.55f;
                    safeVisualMat.color = new Color(0.16f, 0.19f, 0.23f, 1.0f);
                    break;
            }

            // Scale comes from the template prefab, so every variant keeps the same size whatever
            // its mass.
            generatedBall.transform.localScale = ballPrefabs[0].transform.localScale;
            // Without a Rigidbody, the computed mass and drag values are dropped, and only the
            // material and colour take effect.
            if (rb != null)
            {
                rb.mass = w_mass;
                rb.drag = w_drag;
                rb.angularDrag = w_angDrag;
            }

            // This is the only clamp on bounciness. Case 42 with a base of 0.95 reaches 1.07 and
            // is stored as 1.0. Case 52 with a base of 0.2 reaches -0.12 and is stored as 0.
            safePhysics.bounciness = Mathf.Clamp01(w_bounce);
            if (col != null) col.material = safePhysics;
            if (rend != null) rend.material = safeVisualMat;

            return generatedBall;
        }

        // Other indices map straight to slots. With 10 prefabs, index 3 clones ballPrefabs[3],
        // while index 90, a negative index or a null slot gives null.
        if (ballPrefabs != null && index >= 0 && index < ballPrefabs.Length)
        {
            GameObject originalPrefab = ballPrefabs[index];
            if (originalPrefab != null)
            {
                return (GameObject)UnityEngine.Object.Instantiate(originalPrefab, position, Quaternion.identity);
            }
        }
        return null;
    }

    // ================= METODY MODYFIKACJI SPECJALNYCH ŚCIAN =================

    private void ApplyCustomStadiumModifications(int customIndex)
    {
        // For stadium indices 8 to 10, this stretches the stadium container, pushes both goals
        // outward along z by the same factor and sets the lighting. Other indices change nothing.
        // It needs currentStadiumObject to carry a component of type Stadium.
        if (currentStadiumObject == null) return;
        
        // The component is looked up by its type name and cast. A missing component or one of
        // another type gives null, and then nothing is changed.
        Stadium stadiumScript = currentStadiumObject.GetComponent("Stadium") as Stadium;
        if (stadiumScript == null) return;

        switch (customIndex)
        {
            // Stadion 8: Dark & Spacious (Ultra Ciemny & Przestronny)
            case 8:
                // The field grows 1.2 times across and 1.4 times along z, and the goals below move
                // by the same z factor.
                if (stadiumScript.stadiumContainer != null)
                    stadiumScript.stadiumContainer.transform.localScale = new Vector3(1.2f, 1f, 1.4f);
                
                if (goalRed != null)
                {
                    Vector3 gPosRed = goalRed.transform.position;
                    // Abs plus a fixed sign always puts red on negative z and blue on positive z,
                    // wherever they started. A red goal at z 10 or -10 ends at -14.
                    gPosRed.z = -Mathf.Abs(gPosRed.z) * 1.4f;
                    goalRed.transform.position = gPosRed;
                }
                if (goalBlue != null)
                {
                    Vector3 gPosBlue = goalBlue.transform.position;
                    gPosBlue.z = Mathf.Abs(gPosBlue.z) * 1.4f;
                    goalBlue.transform.position = gPosBlue;
                }
                SetDarkAtmosphere(0.35f);
                break;

            // Stadion 9: Dark & Huge (Ultra Ciemny & Gigantyczny)
            case 9:
                // This arena is longer still. A goal at z 10 moves to 15 for blue or -15 for red.
                if (stadiumScript.stadiumContainer != null)
                    stadiumScript.stadiumContainer.transform.localScale = new Vector3(1.2f, 1f, 1.5f);
                
                if (goalRed != null)
                {
                    Vector3 gPosRed = goalRed.transform.position;
                    gPosRed.z = -Mathf.Abs(gPosRed.z) * 1.5f;
                    goalRed.transform.position = gPosRed;
                }
                if (goalBlue != null)
                {
                    Vector3 gPosBlue = goalBlue.transform.position;
                    gPosBlue.z = Mathf.Abs(gPosBlue.z) * 1.5f;
                    goalBlue.transform.position = gPosBlue;
                }
                // A lower brightness than case 8, so the ambient light becomes (0.22, 0.22, 0.27)
                // and every light drops to 22 percent.
                SetDarkAtmosphere(0.22f);
                break;

            // Stadion 10: Grey & Spacious (Szary & Przestronny)
            case 10:
                // Same geometry as case 8, but with grey lighting instead of dark lighting.
                if (stadiumScript.stadiumContainer != null)
                    stadiumScript.stadiumContainer.transform.localScale = new Vector3(1.2f, 1f, 1.4f);
                
                if (goalRed != null)
                {
                    Vector3 gPosRed = goalRed.transform.position;
                    gPosRed.z = -Mathf.Abs(gPosRed.z) * 1.4f;
                    goalRed.transform.position = gPosRed;
                }
                if (goalBlue != null)
                {
                    Vector3 gPosBlue = goalBlue.transform.position;
                    gPosBlue.z = Mathf.Abs(gPosBlue.z) * 1.4f;
                    goalBlue.transform.position = gPosBlue;
                }
                SetGreyAtmosphere();
                break;
        }
    }

    /// <summary>
    /// Sets the ambient light and camera background from brightness and dims every active light.
    /// Light changes multiply the current values, so two calls at 0.35 leave 0.1225 of the original
    /// intensity, and the blue tint grows each time.
    /// </summary>
    private void SetDarkAtmosphere(float brightness)
    {
        // A small blue lift on ambient light. A brightness of 0.35 gives (0.35, 0.35, 0.40).
        RenderSettings.ambientLight = new Color(brightness, brightness, brightness + 0.05f, 1.0f);
        // Uses the main camera, or the current rendering camera when no camera is tagged main. The
        // background at 0.35 becomes (0.105, 0.105, 0.14).
        Camera cam = Camera.main ?? Camera.current;
        if (cam != null)
            cam.backgroundColor = new Color(brightness * 0.3f, brightness * 0.3f, brightness * 0.4f, 1.0f);
        
        // FindObjectsOfType returns only active lights, so lights that are disabled now keep their
        // full intensity and colour.
        Light[] sceneLights = UnityEngine.Object.FindObjectsOfType<Light>();
        for (int i = 0; i < sceneLights.Length; i++)
        {
            if (sceneLights[i] != null)
            {
                sceneLights[i].intensity *= brightness;
                // Moves each light's colour 15 percent toward blue. A white light becomes (0.85,
                // 0.85, 1).
                sceneLights[i].color = Color.Lerp(sceneLights[i].color, Color.blue, 0.15f);
            }
        }
    }

    /// <summary>
    /// Sets fixed grey ambient and background colours, cuts every active light to 70 percent and
    /// moves its colour 40 percent toward the grey. Repeated calls compound: two calls leave 49
    /// percent intensity.
    /// </summary>
    private void SetGreyAtmosphere()
    {
        Color lightGrey = new Color(0.65f, 0.65f, 0.70f, 1.0f);
        RenderSettings.ambientLight = lightGrey;
        Camera cam = Camera.main ?? Camera.current;
        if (cam != null)
            cam.backgroundColor = new Color(0.55f, 0.55f, 0.60f, 1.0f);
        
        Light[] sceneLights = UnityEngine.Object.FindObjectsOfType<Light>();
        for (int i = 0; i < sceneLights.Length; i++)
        {
            if (sceneLights[i] != null)
            {
                sceneLights[i].intensity *= 0.7f;
                // A white light becomes (0.86, 0.86, 0.88), because 1 + (0.65 - 1) * 0.4 = 0.86
                // and 1 + (0.70 - 1) * 0.4 = 0.88.
                sceneLights[i].color = Color.Lerp(sceneLights[i].color, lightGrey, 0.4f);
            }
        }
    }

    /// <summary>
    /// Moves box-collider objects of the stadium that lie past 4 units on z outward by shiftZ:
    /// negative z moves further negative and positive z further positive. Floor-like objects and
    /// the goal, column and blocker references stay put.
    /// </summary>
    private void ShiftEndWallsOnly(float shiftZ)
    {
        if (currentStadiumObject == null) return;

        Collider[] colliders = currentStadiumObject.GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            Collider col = colliders[i];
            if (col == null || col.gameObject == null) continue;

            GameObject childObj = col.gameObject;
            // The name test is lowercased, so "Floor_Main" and "SANDBOX" both match and are
            // skipped.
            string nameLower = childObj.name.ToLower();

            // Bezpieczne odfiltrowanie komponentów podłogi i kluczowych bramek oryginalnej fizyki
            if (nameLower.Contains("floor") || nameLower.Contains("ground") || nameLower.Contains("sand") || 
                nameLower.Contains("pitch") || nameLower.Contains("field") ||
                childObj == goalRed || childObj == goalBlue ||
                childObj == goalMetalRed || childObj == goalMetalBlue ||
                childObj == columnRedLeft || childObj == columnRedRight ||
                childObj == columnBlueLeft || childObj == columnBlueRight || childObj == blocker)
            {
                continue;
            }

            // Sprawdzenie, czy obiekt posiada solidny rozmiar Y (czyli faktycznie służy za ścianę bocznik/boisko)
            BoxCollider boxCol = col as BoxCollider;
            if (boxCol != null)
            {
                // Size is the collider's local size. An object is moved when it is tall, at y of
                // 1.5 or more, or has a small footprint, at 8 or less on both x and z. A 20 x 0.5
                // x 20 slab is skipped, and a 3 x 0.5 x 3 block is moved.
                if (boxCol.size.y >= 1.5f || (boxCol.size.x <= 8f && boxCol.size.z <= 8f))
                {
                    // The decision uses the world-space bounds centre, so objects within 4 units
                    // of the middle line stay where they are.
                    Vector3 sidePos = col.bounds.center;

                    // Wymuszona stabilność: Jeżeli obiekt leży w dalszej bramie czerwonej (ujemnej os Z)
                    if (sidePos.z < -4.0f)
                    {
                        // This moves the collider's GameObject, so its child objects move with it.
                        // A wall centred at z -12 with shiftZ 2 moves 2 units toward negative z.
                        childObj.transform.position += new Vector3(0f, 0f, -shiftZ);
                    }
                    else if (sidePos.z > 4.0f)
                    {
                        childObj.transform.position += new Vector3(0f, 0f, shiftZ);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scales the stadium container evenly on x and z, without moving the goals, and sets the
    /// camera height. Arenas 8 and 9 then get dark goal frames, dark lighting and glowing players,
    /// while arena 10 gets grey lighting. Needs a Stadium component like
    /// ApplyCustomStadiumModifications.
    /// </summary>
    private void ApplyCustomStadiumEffects(int customIndex)
    {
        if (currentStadiumObject == null) return;

        Stadium stScript = currentStadiumObject.GetComponent("Stadium") as Stadium;
        if (stScript == null) return;

        if (stScript.stadiumContainer != null)
        {
            if (customIndex == 8)
                stScript.stadiumContainer.transform.localScale = new Vector3(1.15f, 1f, 1.15f);
            else if (customIndex == 9)
                stScript.stadiumContainer.transform.localScale = new Vector3(1.20f, 1f, 1.20f);
            else if (customIndex == 10)
                stScript.stadiumContainer.transform.localScale = new Vector3(1.15f, 1f, 1.15f);
        }

        // This runs for any index that passes the null checks, including indices other than 8 to
        // 10.
        StaticVariables.cameraHight = 13.5f;

        if (customIndex == 8)
        {
            MakeGoalsPureDark();
            // The order matters. SetDarkAtmosphere dims every existing light first, and
            // BrightenPlayers then resets the player lights to intensity 3.5 and team colour, so
            // those lights are never left dimmed or tinted blue.
            SetDarkAtmosphere(0.35f);
            BrightenPlayers();
        }
        else if (customIndex == 9)
        {
            MakeGoalsPureDark();
            SetDarkAtmosphere(0.22f);
            BrightenPlayers();
        }
        else if (customIndex == 10)
        {
            SetGreyAtmosphere();
        }
    }

    /// <summary>
    /// Paints every renderer under goalRed and goalBlue dark grey while keeping their shaders, so
    /// the result still depends on scene lighting.
    /// </summary>
    private void MakeGoalsDark()
    {
        Color darkColor = new Color(0.08f, 0.08f, 0.08f, 1.0f);

        if (goalRed != null)
        {
            Renderer[] rendRed = goalRed.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < rendRed.Length; i++)
            {
                if (rendRed[i] != null && rendRed[i].material != null)
                    rendRed[i].material.color = darkColor;
            }
        }

        if (goalBlue != null)
        {
            Renderer[] rendBlue = goalBlue.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < rendBlue.Length; i++)
            {
                if (rendBlue[i] != null && rendBlue[i].material != null)
                    rendBlue[i].material.color = darkColor;
            }
        }
    }

    /// <summary>
    /// Sets the Sprites/Default shader and a near-black colour on every renderer under the goal
    /// metal objects. This shader ignores scene lights, so the frames look the same under dimmed
    /// lighting.
    /// </summary>
    private void MakeGoalsPureDark()
    {
        Shader goalShader = Shader.Find("Sprites/Default");
        Color pitchBlack = new Color(0.08f, 0.08f, 0.10f, 1.0f);

        if (goalMetalRed != null)
        {
            Renderer[] rendRed = goalMetalRed.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < rendRed.Length; i++)
            {
                if (rendRed[i] != null && rendRed[i].material != null)
                {
                    rendRed[i].material.shader = goalShader;
                    rendRed[i].material.color = pitchBlack;
                }
            }
        }

        if (goalMetalBlue != null)
        {
            Renderer[] rendBlue = goalMetalBlue.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < rendBlue.Length; i++)
            {
                if (rendBlue[i] != null && rendBlue[i].material != null)
                {
                    rendBlue[i].material.shader = goalShader;
                    rendBlue[i].material.color = pitchBlack;
                }
            }
        }
    }

    /// <summary>
    /// Makes each existing player easy to see in dark arenas: every material switches to an unlit
    /// shader, keeps its texture, is lightened toward white, and gains a point light in the team
    /// colour. Players whose exist flag is false or whose object is null are skipped.
    /// </summary>
    private void BrightenPlayers()
    {
        if (players == null) return;

        // Uses the first shader found in this order. If none is found, each material keeps its
        // current shader but is still lightened.
        Shader safeUnlitShader = Shader.Find("Sprites/Default");
        if (safeUnlitShader == null) safeUnlitShader = Shader.Find("Unlit/Texture");
        if (safeUnlitShader == null) safeUnlitShader = Shader.Find("Unlit/Color");

        for (int i = 0; i < players.Length; i++)
        {
            if (players[i] != null && players[i].exist && players[i].@object != null)
            {
                GameObject playerObj = players[i].@object;

                // The true argument includes renderers on inactive children, so parts turned on
                // later are already lightened.
                Renderer[] renderers = playerObj.GetComponentsInChildren<Renderer>(true);
                for (int j = 0; j < renderers.Length; j++)
                {
                    Renderer rend = renderers[j];
                    if (rend == null) continue;

                    string rendName = rend.gameObject.name.ToLower();
                    // Shadow, trail and particle renderers keep their own materials, so they do
                    // not turn into bright solid shapes.
                    if (rendName.Contains("shadow") || rendName.Contains("trail") || rendName.Contains("particle")) continue;

                    // The whole material array is edited and then assigned back in one step, so
                    // every slot of the renderer is covered.
                    Material[] mats = rend.materials;
                    if (mats != null)
                    {
                        for (int m = 0; m < mats.Length; m++)
                        {
                            if (mats[m] == null) continue;

                            // The texture is saved before the shader swap and put back after it,
                            // so the player's texture survives the change.
                            Texture origTex = mats[m].mainTexture;
                            // Materials without a _Color property count as white.
                            Color origColor = mats[m].HasProperty("_Color") ? mats[m].color : Color.white;

                            // Near-black colours would stay dark even after lightening, so they
                            // become white first. (0.1, 0.2, 0.1) ends as white.
                            if (origColor.r < 0.25f && origColor.g < 0.25f && origColor.b < 0.25f)
                            {
                                origColor = Color.white;
                            }

                            if (safeUnlitShader != null) mats[m].shader = safeUnlitShader;
                            if (origTex != null) mats[m].mainTexture = origTex;

                            // This lightens the colour 35 percent toward white. (0.8, 0.1, 0.1)
                            // becomes (0.87, 0.415, 0.415).
                            mats[m].color = Color.Lerp(origColor, Color.white, 0.35f);

                            // Emission is only set on shaders that have the property, so other
                            // shaders are left as they are.
                            if (mats[m].HasProperty("_EmissionColor"))
                            {
                                mats[m].EnableKeyword("_EMISSION");
                                mats[m].SetColor("_EmissionColor", Color.white * 1.2f);
                            }
                        }
                        rend.materials = mats;
                    }
                }

                // An existing light on the player object is reused, so repeated calls never stack
                // lights. Its settings are reset each time.
                Light playerLight = playerObj.GetComponent<Light>();
                if (playerLight == null) playerLight = playerObj.AddComponent<Light>();
                
                playerLight.enabled = true;
                playerLight.type = LightType.Point;
                playerLight.range = 5.0f;
                playerLight.intensity = 3.5f;

                // Red players get a red light and blue players a blue light. Any other team value
                // gets white.
                if (players[i].team == Team.Red)
                    playerLight.color = new Color(1.0f, 0.25f, 0.20f);
                else if (players[i].team == Team.Blue)
                    playerLight.color = new Color(0.20f, 0.50f, 1.0f);
                else
                    playerLight.color = Color.white;
            }
        }
    }
}
