// Stand-in for the game's socket.io server: keeps the joined players and relays lobby and match
// events between them. Usage: node stubs/server/server.js [port] (4567 by default, 127.0.0.1 only).
const http = require('http');
const { Server } = require('socket.io');

const port = parseInt(process.argv[2] || '4567', 10);
const server = http.createServer();
const io = new Server(server);

// id -> { id, name, status ("0" free, "1" in a match), socket, enemy }
const players = new Map();

function toAll(event, data) {
  for (const p of players.values()) p.socket.emit(event, data);
}

function toPlayer(id, event, data) {
  const p = players.get(id);
  if (p) p.socket.emit(event, data);
}

function info(p) {
  return { id: p.id, name: p.name, status: p.status };
}

function endMatch(player1Id, player2Id) {
  for (const id of [player1Id, player2Id]) {
    const p = players.get(id);
    if (p) {
      p.status = '0';
      p.enemy = null;
    }
  }
  toAll('HABILITE_INVITE', { player1_id: player1Id, player2_id: player2Id });
}

io.on('connection', (socket) => {
  socket.on('JOIN_ROOM', (data) => {
    const joiner = { id: socket.id, name: String(data.name), status: '0', socket, enemy: null };
    socket.emit('JOIN_SUCCESS', info(joiner));
    for (const p of players.values()) socket.emit('SPAWN_PLAYER', info(p));
    for (const p of players.values()) p.socket.emit('SPAWN_PLAYER', info(joiner));
    players.set(joiner.id, joiner);
    console.log(`${joiner.name} joined as ${joiner.id}`);
  });

  socket.on('INVITE', (data) => {
    const inviter = players.get(data.player1_id);
    const invited = players.get(data.player2_id);
    if (!inviter) return;
    if (!invited) {
      socket.emit('PLAYER_GET_OUT', { player2_id: String(data.player2_id) });
    } else if (invited.status === '1') {
      socket.emit('PLAYER_ALREAD_PLAY', { player2_id: invited.id });
    } else {
      invited.socket.emit('RECEIVE_INVITE', {
        player1_id: inviter.id,
        player2_id: invited.id,
        name: inviter.name,
        player1_color: String(data.color),
        battleTime: String(data.battleTime),
      });
    }
  });

  socket.on('ACEPT_INVITE', (data) => {
    const p1 = players.get(data.player1_id);
    const p2 = players.get(data.player2_id);
    if (!p1 || !p2) return;
    p1.status = '1';
    p2.status = '1';
    p1.enemy = p2.id;
    p2.enemy = p1.id;
    const pair = { player1_id: p1.id, player2_id: p2.id };
    toAll('DESABILITE_INVITE', pair);
    p1.socket.emit('START_GAME', pair);
    p2.socket.emit('START_GAME', pair);
  });

  socket.on('RECUSE_INVITE', (data) => {
    toPlayer(data.player1_id, 'RECUSE_INVITE', { player1_id: data.player1_id, player2_id: data.player2_id });
  });

  for (const [event, update] of [['DESTROY_CELL_OBJECT', 'UPDATE_DESTROY_CELL_OBJECT'], ['UPDATE_CELL', 'UPDATE_CELL'],
    ['CASTLE', 'UPDATE_CASTLE'], ['CHECK', 'UPDATE_CHECK']]) {
    socket.on(event, (data) => toPlayer(data.player2_id, update, data));
  }

  for (const [event, update] of [['CHECK_MATE', 'UPDATE_CHECK_MATE'], ['TIME_OUT', 'UPDATE_TIME_OUT'], ['GIVE_UP', 'UPDATE_GIVE_UP']]) {
    socket.on(event, (data) => {
      toPlayer(data.player2_id, update, data);
      endMatch(data.player1_id, data.player2_id);
    });
  }

  socket.on('disconnect', () => {
    const gone = players.get(socket.id);
    if (!gone) return;
    players.delete(socket.id);
    console.log(`${gone.name} left`);
    toAll('USER_DISCONNECTED', { id: gone.id });
    if (gone.status === '1' && gone.enemy) endMatch(gone.id, gone.enemy);
  });
});

server.listen(port, '127.0.0.1', () => console.log(`chess server stand-in listening on 127.0.0.1:${port}`));
