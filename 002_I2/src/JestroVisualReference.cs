/*
 * Exposes Jestro's book and staff transforms alongside the shared enemy visual references.
 */
using UnityEngine;


public class JestroVisualReference : EnemyVisualReference
{
	public Transform BookTransform;

	public Transform StaffTransform;
}
