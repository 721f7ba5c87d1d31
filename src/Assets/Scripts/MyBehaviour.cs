/*
 * Base component that looks up its own transform, game object and common sibling components on
 * first access and caches them. Each getter queries again only while its cached field is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyBehaviour : MonoBehaviour 
{
	/// <summary>
	/// Backing fields, each filled on first access by the matching property.
	/// </summary>
	private Transform _cacheTransform;
	private GameObject _cacheGameObject;
	private Animator _cacheAnimator;
	private Rigidbody _cacheRigidbody;
	private CharacterController _characterController;
	private RectTransform _rectTransform;
	private NavMeshAgent _cacheNavMeshAgent;
	private Renderer _cacheRenderer;
	private AudioSource _cacheAudioSource;
	private Text _cacheUIText;

	#region Cache
	
	public Transform cacheTransform
	{
		get
		{
			if(_cacheTransform == null)
			{
				_cacheTransform = base.transform;
			}

			return _cacheTransform;
		}
	}

	public GameObject cacheGameObject
	{
		get
		{
			if(_cacheGameObject == null)
			{
				_cacheGameObject = base.gameObject;
			}

			return _cacheGameObject;
		}
	}

	public Animator cacheAnimator
	{
		get
		{
			// Unity's overloaded == treats a missing or destroyed component as null, so a getter
			// keeps calling GetComponent on every access until a component is found.
			if(_cacheAnimator == null)
			{
				_cacheAnimator = base.GetComponent<Animator>();
			}
			
			return _cacheAnimator;
		}
	}

	public Rigidbody cacheRigidbody
	{
		get
		{
			if(_cacheRigidbody == null)
			{
				_cacheRigidbody = base.GetComponent<Rigidbody>();
			}
			
			return _cacheRigidbody;
		}
	}

	public CharacterController cacheCharacterController
	{
		get
		{
			if(_characterController == null)
			{
				_characterController = base.GetComponent<CharacterController>();
			}
			
			return _characterController;
		}
	}

	public RectTransform cacheRectTransform
	{
		get
		{
			if(_rectTransform == null)
			{
				// Fetched with GetComponent, so this is null on objects whose transform is not a
				// RectTransform.
				_rectTransform = base.GetComponent<RectTransform>();
			}
			
			return _rectTransform;
		}
	}

	public NavMeshAgent cacheNavMeshAgent
	{
		get
		{
			if(_cacheNavMeshAgent == null)
			{
				_cacheNavMeshAgent = base.GetComponent<NavMeshAgent>();
			}
			
			return _cacheNavMeshAgent;
		}
	}

	public Renderer cacheRenderer
	{
		get
		{
			if(_cacheRenderer == null)
			{
				_cacheRenderer = base.GetComponent<Renderer>();
			}
			
			return _cacheRenderer;
		}
	}

	public AudioSource cacheAudioSource
	{
		get
		{
			if(_cacheAudioSource == null)
			{
				_cacheAudioSource = base.GetComponent<AudioSource>();
			}
			
			return _cacheAudioSource;
		}
	}

	public Text cacheUIText
	{
		get
		{
			if(_cacheUIText == null)
			{
				_cacheUIText = base.GetComponent<Text>();
			}
			
			return _cacheUIText;
		}
	}
	#endregion
}
