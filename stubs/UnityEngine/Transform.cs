// A plain stand-in for the Unity engine (its 4.x API), not Unity itself: the transform hierarchy.
using System.Collections.Generic;
using N = System.Numerics;

namespace UnityEngine;

public enum Space { World, Self }

public class Transform : Component
{
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;
    Transform parentTransform;

    public List<Transform> children { get; } = new List<Transform>();

    N.Matrix4x4 world => N.Matrix4x4.CreateScale(localScale.v) * N.Matrix4x4.CreateFromQuaternion(localRotation.q)
        * N.Matrix4x4.CreateTranslation(localPosition.v) * (parent ? parent.world : N.Matrix4x4.Identity);

    // Setting the parent keeps the world position and rotation.
    public Transform parent
    {
        get => parentTransform;
        // Only position and rotation are restored; localScale stays unchanged, unlike Unity, which
        // also keeps the world scale when the parent changes.
        set
        {
            Vector3 p = position;
            Quaternion r = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            position = p;
            rotation = r;
        }
    }

    public Vector3 position
    {
        get => new Vector3(world.Translation);
        set
        {
            N.Matrix4x4.Invert(parent ? parent.world : N.Matrix4x4.Identity, out var toLocal);
            localPosition = new Vector3(N.Vector3.Transform(value.v, toLocal));
        }
    }

    public Quaternion rotation
    {
        get => parent ? parent.rotation * localRotation : localRotation;
        set => localRotation = parent ? new Quaternion(N.Quaternion.Inverse(parent.rotation.q)) * value : value;
    }

    public Vector3 lossyScale => parent ? new Vector3(N.Vector3.Multiply(parent.lossyScale.v, localScale.v)) : localScale;
    public Vector3 forward => rotation * Vector3.forward;
    /// <summary>
    /// Set-only here, unlike Unity, where localEulerAngles can also be read.
    /// </summary>
    public Vector3 localEulerAngles { set => localRotation = Quaternion.Euler(value.x, value.y, value.z); }

    // Self moves along the transform's own rotation.
    public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
        position += relativeTo == Space.Self ? rotation * translation : translation;

    public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self)
    {
        Quaternion turn = Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
        if (relativeTo == Space.Self) localRotation *= turn;
        else rotation = turn * rotation;
    }

    // Turns forward toward the point, with world up.
    public void LookAt(Vector3 point)
    {
        N.Vector3 f = N.Vector3.Normalize((point - position).v);
        N.Vector3 r = N.Vector3.Normalize(N.Vector3.Cross(N.Vector3.UnitY, f));
        N.Vector3 u = N.Vector3.Cross(f, r);
        rotation = new Quaternion(N.Quaternion.CreateFromRotationMatrix(
            new N.Matrix4x4(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1)));
    }
}
