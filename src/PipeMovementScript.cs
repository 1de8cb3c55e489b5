using System.Collections;
using UnityEngine;

public class PipeMovementScript : MovementScript
{
    public int size; //кол-во выезжающих труб
    public GameObject pipeMidSection; //центральная труба
    public GameObject pipeEndSection; //концевая труба
    public float pipeThrowPower; //сила отбрасывания
    public float damage; // урон
    public GameObject[] pipes; //массив из всех труб
    float thresholdY; //минимальная высота всех труб, кроме первой(концевой)
    bool isGoingDown; //нажимает ли в данный момент игрок на трубу

    const float halfBlock = 0.5f;

    public AudioSource sound;
    public ParticleSystem partSys;

    /// <summary>
    /// size must be at least 2: slots 0 and 1 hold the two scene sections, and only the remaining
    /// slots are filled with clones.
    /// </summary>
    void Start()
    {
        // Travel speed is size / waitTime, which is 10 units per second for any size; e.g. size 5
        // gives waitTime 0.5 s per phase.
        waitTime = 0.1f * size; //время выезда зависит от количества труб
        independent = true; //не нужно, чтобы второй игрок активировал трубу
        pipes = new GameObject[size]; //пилим массив
        pipes[0] = pipeEndSection; //записываем наконечник в массив
        pipes[1] = pipeMidSection; //записываем первый "базовый объект" в массив
        for (int i = 2; i < size; i++) //цикл для создания всех остальных труб
        {
            GameObject currPipe = Instantiate(pipeMidSection); //создаётся текущая труба
            currPipe.transform.parent = gameObject.transform; //текущей трубе назначается этот объект как родитель
            currPipe.transform.localScale = new Vector3(1f, 1f, 1f); //масштаб меняется на единичный
            currPipe.transform.position = new Vector3(pipeEndSection.transform.position.x, pipeEndSection.transform.position.y - 1f, 0); //текущую трубу выносим подальше (на одну клетку вниз под концевую трубу)
            // Translate works in the clone's own space by default, so the offset of i follows its
            // rotation.
            currPipe.transform.Translate(new Vector3(0, 0, i)); //текуую трубу уносим на (номер трубы) клеток направо относительно концевой
            pipes[i] = currPipe; //добавляем текущую трубу в массив
        }
        // Rest height used by Update: any mid pipe above it is hidden.
        thresholdY = pipes[0].transform.position.y + size - 1; //определение высоты всех труб в состоянии покоя
        pipes[size - 1].SetActive(false); //последняя труба прячется вниз
        sound.Stop();
        partSys.Stop();
        if (independent) //так как труба независима, она стартует координату
        {
            StartCoroutine(MoveUpAndDown()); //начинается разъезд
        }
    }

    void Update()
    {
        for (int i = 1; i < size; i++) //цикл на управление всеми трубами, кроме концевой
        {
            if (pipes[i].transform.position.y > thresholdY) //если текущая труба находится выше порогового значения
            {
                pipes[i].SetActive(false); //прячем её
            }
            else //если нет
            {
                pipes[i].SetActive(true); //отображаем
            }
            // The collider turns off one unit below the hiding height, so a pipe stops colliding
            // before it disappears.
            if (pipes[i].transform.position.y > thresholdY - 1f) //если текущая труба находится выше порогового значения минус 1 единица
            {
                pipes[i].GetComponent<Collider>().enabled = false; //выключаем коллайдер
            }
            else //если нет
            {
                pipes[i].GetComponent<Collider>().enabled = true; //включаем коллайдер
            }
        }
    }

    public override IEnumerator MoveUpAndDown()
    {
        sound.Play(); //включаем звук выезжания трубы
        partSys.Play();
        float distance = 0f; //устанавливаем пройденное растояние на 0
        while (distance < size) //пока текущее растояние меньше количества выезжающих труб
        {
            Vector3 delta = Vector3.up * size * Time.deltaTime / waitTime; //расчёты выезжания трубы по вектору вверх с учётом времени выполнения кадра и времени ожидания
            distance += delta.magnitude; //добавляем к пройденному растоянию модуль перемещения объекта
            if (distance > size) //если пройденное растояние больше, чем количество труб
            {
                // The last step of each phase is trimmed so the total travel is exactly size and
                // the column ends where it started.
                delta = delta.normalized * (delta.magnitude - (distance - size)); //расчёт нового перемещения на случай, чтобы перемещение не превышало координату вверх для труб
            }
            transform.Translate(delta); //перемещаем объект
            yield return new WaitForEndOfFrame(); //ждём завершения кадра
        }
        yield return new WaitForSeconds(waitTime); //задержка перед опусканием труб
        // Only the retraction phase is lethal; OnCollisionEnter checks this flag.
        isGoingDown = true; //определяем, что сейчас идёт опускание
        distance = 0;
        while (distance < size) //алгоритм опускания труб аналогичен подъёму
        {
            Vector3 delta = Vector3.down * size * Time.deltaTime / waitTime;
            distance += delta.magnitude;
            if (distance > size)
            {
                delta = delta.normalized * (delta.magnitude - (distance - size));
            }
            transform.Translate(delta);
            yield return new WaitForEndOfFrame();
        }
        isGoingDown = false; //убираем статус опускания
        if (independent)
        {
            // The coroutine restarts itself, so the cycle repeats for as long as independent stays
            // true.
            StartCoroutine(MoveUpAndDown()); //запуск корутины
        }
    }
    void OnCollisionEnter(Collision collision) //действия со столкнувшимся объектом
    {
        if (!isGoingDown || collision.other.gameObject.tag != "Player") //если выезжает труба или столкнувшийся объект не является игроком, то выходим
            return;
        PlayerController player = collision.other.gameObject.GetComponent<PlayerController>(); //текущим словом - игрок
        // A dead player is not killed again.
        if (player.GetHP() == PlayerController.DEAD) //если у нас бог - то выходим
            return;
        player.audioFallDie.Play();
        player.Die("kolotushka"); //убиваем столкнувшегося
    }
}
