// Stand-in for Spine's SkeletonAnimation: the start screen only holds one.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
}
