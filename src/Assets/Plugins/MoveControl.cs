using UnityEngine;

public class MoveControl : MyBehaviour
{
	/// <summary>
	/// Экземпляр класса контроля передвижения
	/// </summary>
	public static MoveControl Instance { get; private set; }
	[SerializeField] private CharacterController movedCharacterController;
	[SerializeField] private Transform rotatedCamera;
	[SerializeField] private Joystick rotationJoystick;
	[SerializeField] private Joystick movementJoystick;
	[SerializeField] private RotationArea rotationArea;
	/// <summary>
	/// Движемся вперед (при управлении с карты)
	/// </summary>
	public bool MovedFront { get; set; }
	/// <summary>
	/// Движемся назат (при управлении с карты)
	/// </summary>
	public bool MovedBack { get; set; }
	/// <summary>
	/// Движемся вправо (при управлении с карты)
	/// </summary>
	public bool MovedRight { get; set; }
	/// <summary>
	/// Движемся влево (при управлении с карты)
	/// </summary>
	public bool MovedLeft { get; set; }
	/// <summary>
	/// Запрещает ходьбу(повороты разрешены)
	/// </summary>
	public bool BlockingMove { get; set; }
	public static readonly float MaxCameraAngleOffset = 80;
	private float minCameraAngleOffset;
	private Transform movedTransform;
	private Animator cameraAnimator;
	private IMovementController rotationController;
	private GamepadController gamepadMovement;
	private float controllsSensetivity;
	private float moveSpeed;

	private void Awake()
	{
		// Set in Awake so other objects can reach it from their Start; if several instances exist,
		// the last one to wake is kept.
		Instance = this;
	}

	private void Start()
	{
		// Start needs every serialized reference assigned, an Animator on the camera and a
		// GamepadController on this object, or Update throws.
		movedTransform = movedCharacterController.transform;
		cameraAnimator = rotatedCamera.GetComponent<Animator>();
		gamepadMovement = GetComponent<GamepadController>();
		//Получение краевого значения border угла
		minCameraAngleOffset = 360 - MaxCameraAngleOffset;
		UpdateSensetivity();
		UpdateRotationController();
	}

	private void Update()
	{
		//Первоначально делаем анимацию шага стоячей(обычно ее стоящей играть не нужно)
		//(анимация начнет возобновляться, только если персонаж окажеться в движении)
		cameraAnimator.speed = 0;

		//Если это не контроллер, то проверяем мышь и стрелки клавиатуры 
		if (!ControllByGamepad())
		{
			MovementByArrows();
			RotationByJoystickOrArea();

			// Gravity runs before the joystick move, so isGrounded in MoveController reflects this
			// frame's downward Move.
			DoingGravity();
			if (movementJoystick.IsUsingNow())
				MoveController(movementJoystick.GetNormalizedPosition());
		}
		//Только что совершили передвижение - клавищи обнуляем
		MovedFront = false;
		MovedBack = false;
		MovedRight = false;
		MovedLeft = false;
	}

	
	/// <summary>
	/// Обновить чувствительность передвижения и поворотов камеры
	/// </summary>
	public void UpdateSensetivity()
	{
		controllsSensetivity = GameSettings.MovementAndRotationRealSensetivity;
	}

	/// <summary>
	/// Обновить контроллер поворота камеры
	/// </summary>
	public void UpdateRotationController()
	{
		// A value matching neither case leaves rotationController as it was, which is null on the
		// first call.
		switch (GameSettings.RotationControll)
		{
			case GameSettings.TypeRotationControll.Joystick:rotationController = rotationJoystick;break;
			case GameSettings.TypeRotationControll.Touchpad:rotationController = rotationArea;break;
		}
	}

	/// <summary>
	/// Геймер поворачивает камеру?
	/// </summary>
	public bool NowRotating
	{
		get { return rotationController.IsUsingNow(); }
	}

	#region Moving
	//Сила гравитации для нормального перемещения при падении
	private Vector3 moveDirection = Vector3.zero;

	/// <summary>
	/// Осуществление гравитации
	/// </summary>
	private void DoingGravity()
	{
		// Overwrites moveDirection, so horizontal motion from the previous frame is never carried
		// over.
		moveDirection = Vector3.zero;
		// Used directly as displacement: with gravity of -9.81 at 50 fps, the body drops about 0.2
		// units this frame.
		moveDirection += Physics.gravity * Time.deltaTime;
		movedCharacterController.Move(moveDirection);
	}

	/// <summary>
	/// Контроль передвижения через стрелки клавиатуры/жесты и клавиши с карты
	/// </summary>
	private void MovementByArrows()
	{
		//Если двигаемся вперед, назад или вбок(вычисляется аналогично джойстику, одним шагом за кадр)
		if (MovedFront || MovedBack || MovedRight || MovedLeft)
			MoveController(new Vector2(MovedRight ? 1 : MovedLeft ? -1 : 0, MovedFront ? 1 : MovedBack ? -1 : 0).normalized);
	}

	/// <summary>
	/// Контроль передвижения через joystick
	/// </summary>
	private void MoveController(Vector2 normalizedPosition)
	{
		//Не блокируем перемещение
		if (!BlockingMove)
		{
		//Передвижение осуществляем, только когда мы на земле(чтобы не взбирались на пики из-за гравитации умноженные на дельта
		//время)
		if (movedCharacterController.isGrounded)
		{
			moveDirection = new Vector3(normalizedPosition.x, 0, normalizedPosition.y);
			// Six units per second for full input; at 60 fps this is 0.1 units per frame after the
			// deltaTime scaling below.
			moveDirection = movedTransform.TransformDirection(moveDirection) * 6;
		}
		// When airborne, the stored moveDirection is reused unchanged instead of new input.
		movedCharacterController.Move(moveDirection * Time.deltaTime);
		SoundStepsManager.Instance.CheckStep();
		//Проигрываем анимацию перемещения
		cameraAnimator.speed = 1;
	}
	}
	#endregion

	#region Rotation
	/// <summary>
	/// Поворот камеры при использовании зоны поворота или geimer-а
	/// </summary>
	private void RotationByJoystickOrArea()
	{
		Vector2 normalized;
		if (rotationController.IsUsingNow())
			normalized = rotationController.GetNormalizedPosition();
		else
			return;
		RotationByNormalized(normalized);
	}

	/// <summary>
	/// Diagonal key input arrives normalized, e.g. (0.707, 0.707), so it is no faster than a single
	/// direction.
	/// </summary>
	private void RotationByNormalized(Vector2 normalized)
	{
		//Горизонтальное вращение
		movedTransform.transform.Rotate(Vector3.up * normalized.x * controllsSensetivity * Time.deltaTime);
		//Вертикальное вращение. 0.5 - для смнижения вертикальной чувствительности
		rotatedCamera.transform.Rotate(Vector3.left * normalized.y * controllsSensetivity * Time.deltaTime * 0.5f);

		// Euler angles come back in 0..360, hence the wrap-around bounds 80 and 280.
		Vector3 cameraAngle = rotatedCamera.localRotation.eulerAngles;

		//Получаем граничное обработанное значения угла x
		float angle = TypeConverter.GetBorderAngle(cameraAngle.x);
		//Если находимся на недопустимом угле, то устанавливаем угол камеры равным границе недопустимых углов
		if (angle > MaxCameraAngleOffset && angle < minCameraAngleOffset)
		{
			//Проверяем ближе ли верхнее или нижнее граничные значения
			if (angle - MaxCameraAngleOffset < Mathf.Abs(angle - minCameraAngleOffset))
				//Присваиваем верхнее граничное
				angle = MaxCameraAngleOffset;
			else //Иначе присваиваем нижнее граничное
				angle = minCameraAngleOffset;
		}
		//Установка углов камеры
		cameraAngle.x = angle;
		// Only pitch is clamped; yaw and roll keep their values.
		rotatedCamera.localRotation = Quaternion.Euler(cameraAngle);
	}
	#endregion

	#region Gamepad
	/// <summary>
	/// Осуществляется контроль передвижения и вращения геймера
	/// </summary>
	private bool ControllByGamepad()
	{
		// Gamepad input is applied first; the method returns false, so the rest of Update still
		// runs afterwards.
		Vector2 movement = gamepadMovement.NormalizedMovement, rotation = gamepadMovement.NormalizedRotation;
		//Если передвигаем геймер, то входим в обработку передвижения
		if (movement != Vector2.zero)
			MoveController(gamepadMovement.NormalizedMovement);
		//Если поворачием геймер, то входим в обработку поворотов, передавая углы
		if (rotation != Vector2.zero)
			RotationByNormalized(gamepadMovement.NormalizedRotation);
		return false;
	}
	#endregion
}
