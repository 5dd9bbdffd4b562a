/*
 * Moves the object around a closed circle of radius 60 centred on its start point while the head
 * and tail swing side to side. Start builds the path, moves onto its first point and sets the head
 * and tail yaw, then starts tweens that loop without end.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;

public class FishForce : MonoBehaviour
{
    public Transform Head;
    public Transform Tail;
    public float HeadAngle = 20;
    public float TailAngle = 40;
    private Vector3[] _path;    
    private int nextPoint;
    private Vector3 nextWaypoint;

    void Start()
    {
        InitPath();
        nextWaypoint = _path.First();

        Head.localRotation = Quaternion.Euler(Vector3.up * HeadAngle);
        Tail.localRotation = Quaternion.Euler(Vector3.up * TailAngle);
        DoAnimation();
    }

    private void DoAnimation()
    {
        Head.DOLocalRotate(Vector3.down * HeadAngle, 1).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).Play();
        Tail.DOLocalRotate(Vector3.down * TailAngle, 1).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).Play();


        transform.DOPath(_path, 40, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetLookAt(0.01f).Play();
    }

    private void InitPath()
    {
        _path = new Vector3[5];

        for (int i = 0; i < _path.Length; i++)
        {
            // Dividing by Length-1 spaces the five points 90 degrees apart, so the last point
            // repeats the first and closes the loop. From (0,0,0) the points are (60,0,0),
            // (0,0,60), (-60,0,0), (0,0,-60) and (60,0,0).
            _path[i] = new Vector3(transform.position.x + Mathf.Cos(i * 2 * Mathf.PI / (_path.Length - 1)) * 60, transform.position.y, transform.position.z + Mathf.Sin(i * 2 * Mathf.PI / (_path.Length - 1)) * 60);
        }

        transform.position = _path[0];
    }
}
