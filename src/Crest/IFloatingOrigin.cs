using UnityEngine;

namespace Crest
{
}
