/*
 * Adds nothing; the Bloblin uses the base enemy visual references.
 */
using UnityEngine;

public class BloblinVisualReference : EnemyVisualReference
{
	
}
