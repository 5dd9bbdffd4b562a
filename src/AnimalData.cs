/*
 * Serializable copies of Unity's Vector3 and Quaternion that keep each component as a public
 * float. Implicit conversions in both directions let code assign engine values to these fields and
 * read them back, copying component for component. ToString prints the components in square
 * brackets.
 */
using UnityEngine;

[System.Serializable]
public struct SerializableVector3 {
    public float x;
    public float y;
    public float z;

    public SerializableVector3(float rX, float rY, float rZ) {
        x = rX;
        y = rY;
        z = rZ;
    }
    public override string ToString() {
        return string.Format("[{0}, {1}, {2}]", x, y, z);
    }
    public static implicit operator Vector3(SerializableVector3 rValue) {
        return new Vector3(rValue.x, rValue.y, rValue.z);
    }
    public static implicit operator SerializableVector3(Vector3 rValue) {
        return new SerializableVector3(rValue.x, rValue.y, rValue.z);
    }
}

[System.Serializable]
public struct SerializableQuaternion {
    public float x;
    public float y;
    public float z;
    public float w;

    public SerializableQuaternion(float rX, float rY, float rZ, float rW) {
        x = rX;
        y = rY;
        z = rZ;
        w = rW;
    }
    public override string ToString() {
        return string.Format("[{0}, {1}, {2}, {3}]", x, y, z, w);
    }
    public static implicit operator Quaternion(SerializableQuaternion rValue) {
        // The raw x, y, z and w go in with no normalization, so a non-unit quaternion stays
        // non-unit after a round trip.
        return new Quaternion(rValue.x, rValue.y, rValue.z, rValue.w);
    }
    public static implicit operator SerializableQuaternion(Quaternion rValue) {
        return new SerializableQuaternion(rValue.x, rValue.y, rValue.z, rValue.w);
    }
}
