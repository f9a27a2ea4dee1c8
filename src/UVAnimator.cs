/*
 * Scrolls the main texture offset of every listed material by m_animationSpeed per second of
 * scaled time.
 */
using UnityEngine;

public class UVAnimator : MonoBehaviour
{
	[SerializeField]
	private Vector2	m_animationSpeed;

	[SerializeField]
	private Material[]	m_materials;

	private void Update()
	{
		for(int i=0; i<m_materials.Length; ++i)
		{
			m_materials[i].mainTextureOffset += m_animationSpeed * Time.deltaTime;
		}
	}
}
